using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Elrofen.Layouts.Layouts
{
    /// <summary>
    /// The store of room layouts: each room is one XML file, roomFolder/id.xml. Ids count up from
    /// 1 and are never renumbered. Its namespace is Elrofen.Layouts.Layouts, as the first commit's
    /// TestLayouts names it.
    /// </summary>
    public class Layouts
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(RoomExt));
        private string _roomFolder;
        private string _tempFolder;
        private List<Room> _rooms = new List<Room>();
        private RoomExt _currentRoom;

        /// <summary>
        /// Reads every room file in roomFolder; a file that is not a room layout throws. Files are
        /// written in tempFolder first, so a failed write never leaves a broken room file. The
        /// store does not read or write file, which need not exist.
        /// </summary>
        public Layouts(string roomFolder, string tempFolder, string file)
        {
            _roomFolder = roomFolder;
            _tempFolder = tempFolder;
            foreach (string path in Directory.GetFiles(roomFolder, "*.xml"))
            {
                _rooms.Add(Read(path));
            }
            _rooms.Sort((a, b) => a.Id.CompareTo(b.Id));
        }

        /// <summary>
        /// The rooms as last saved, ordered by Id.
        /// </summary>
        public List<Room> Rooms
        {
            get { return _rooms; }
        }

        /// <summary>
        /// The room that LoadRoom read; its changes reach the file with SaveCurrentRoom.
        /// </summary>
        public RoomExt CurrentRoom
        {
            get { return _currentRoom; }
        }

        public void DeleteAllRooms()
        {
            foreach (Room room in _rooms)
            {
                File.Delete(RoomFile(room.Id));
            }
            _rooms.Clear();
            _currentRoom = null;
        }

        /// <summary>
        /// Saves the room under the next Id, the highest one plus 1 (or 1), and returns that Id.
        /// </summary>
        public int AddRoom(RoomExt room)
        {
            room.Id = _rooms.Count == 0 ? 1 : _rooms[_rooms.Count - 1].Id + 1;
            Write(room);
            _rooms.Add(Read(RoomFile(room.Id)));
            return room.Id;
        }

        /// <summary>
        /// Reads the room's file again and makes it the current room.
        /// </summary>
        public void LoadRoom(int id)
        {
            _currentRoom = Read(RoomFile(id));
        }

        public void SaveCurrentRoom()
        {
            int index = IndexOf(_currentRoom.Id);
            Write(_currentRoom);
            _rooms[index] = Read(RoomFile(_currentRoom.Id));
        }

        /// <summary>
        /// Deletes the room's file; the other rooms keep their Ids.
        /// </summary>
        public void DeleteRoom(int id)
        {
            int index = IndexOf(id);
            File.Delete(RoomFile(id));
            _rooms.RemoveAt(index);
        }

        /// <summary>
        /// Adds a copy of the room, seats included, and returns the copy's Id.
        /// </summary>
        public int CopyRoom(int id)
        {
            return AddRoom(Read(RoomFile(id)));
        }

        private int IndexOf(int id)
        {
            int index = _rooms.FindIndex(room => room.Id == id);
            if (index < 0)
            {
                throw new ArgumentException("There is no room with id " + id);
            }
            return index;
        }

        private string RoomFile(int id)
        {
            return Path.Combine(_roomFolder, id + ".xml");
        }

        private static RoomExt Read(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (RoomExt)serializer.Deserialize(stream);
            }
        }

        private void Write(RoomExt room)
        {
            string temp = Path.Combine(_tempFolder, room.Id + ".xml");
            using (FileStream stream = File.Create(temp))
            {
                serializer.Serialize(stream, room);
            }
            File.Copy(temp, RoomFile(room.Id), true);
            File.Delete(temp);
        }
    }
}
