/*
 * NUnit tests for the Layouts store, run against a testLayouts folder and a temp folder. Init runs
 * before each test: it creates both folders, opens a Layouts on them and deletes all rooms, so
 * each test starts with no rooms. CreateLayout builds and adds a 100-seat room. The tests then
 * load rooms by number, edit the current room, save it and switch rooms, so the assertions read
 * back what was stored. They also cover copying, deleting and renumbering rooms, and a malformed
 * room file.
 */
using System;
using System.Linq;
using System.IO;
using NUnit;
using NUnit.Framework;

using System.Xml.Serialization;
using Elrofen;
using Elrofen.Layouts;

namespace Elrofen.Layouts.Tests
{
    [TestFixture]
    public class TestLayouts
    {
        Layouts.Layouts mylayouts;
        String path = "testLayouts";
        String tempPath = "temp";
        public TestLayouts()
        {
        }

        [SetUp]
        public void Init()
        {
            Console.WriteLine("Layout test case setup.");

            Directory.CreateDirectory(path);
            Directory.CreateDirectory(tempPath);
            mylayouts = new Layouts.Layouts(path, tempPath, "Router/TestRoomLayout.xml");
            // The folder survives between runs, so earlier rooms are cleared here before counts
            // are asserted.
            mylayouts.DeleteAllRooms();
        }

        [Test]
        public void Create1Layout()
        {
            CreateLayout("1", 2);

            Assert.AreEqual(1, mylayouts.Rooms.Count);
            Assert.AreEqual("1", mylayouts.Rooms[0].Name);
            // The count of 100 comes from CreateLayout's fixed loop.
            Assert.AreEqual(100, mylayouts.Rooms[0].NumberOfSeats);

            // Rooms are numbered from 1, as the CopyRoom test checks, so this loads the room just
            // created.
            mylayouts.LoadRoom(1);
            mylayouts.SaveCurrentRoom();
        }

        public void CreateLayout(String name, int numcams)
        {
            RoomExt mylayout = new RoomExt();
            mylayout.Name = name;
            mylayout.NumCameras = numcams;

            // Each of the 100 seats gets camera number 1 and its loop index as camera X.
            for (int p = 0; p < 100; p++)
            {
                Seat myseat = new Seat();
                myseat.sType = SeatType.OHPPreset;
                myseat.Description = "speaker";
                myseat.CamCoord.Cam = 1;
                mylayout.AddSeat(myseat);
                myseat.CamCoord.X = p;
            }
            
            Console.WriteLine("Room added:" + mylayouts.AddRoom(mylayout) + ":");
        }

        [Test]
        public void Create12Layouts()
        {
            for (int layouts = 0; layouts < 12; layouts++)
            {
                CreateLayout("Layout" + layouts, 2);
            }

            Assert.AreEqual(12, mylayouts.Rooms.Count);
            mylayouts.LoadRoom(2);

            Assert.AreEqual(100, mylayouts.CurrentRoom.SeatArray.Count);
            // RemoveSeat drops one seat, so room 2 goes from 100 to 99 seats. getSeat is 1-based,
            // as the single-seat check in DeleteSeatsLayouts shows, so getSeat(99) is now the last
            // seat.
            mylayouts.CurrentRoom.RemoveSeat();
            mylayouts.CurrentRoom.getSeat(99).ProfileId = 19;
            mylayouts.SaveCurrentRoom();

            // Switching to room 1 and back means the asserts below read room 2 as it was reloaded
            // after the save.
            mylayouts.LoadRoom(1);
            mylayouts.LoadRoom(2);
            Assert.AreEqual(99, mylayouts.CurrentRoom.SeatArray.Count);
            Assert.AreEqual(19, mylayouts.CurrentRoom.getSeat(99).ProfileId);

        }

        [Test]
        public void DeleteSeatsLayouts()
        {
            for (int layouts = 0; layouts < 5; layouts++)
            {
                CreateLayout("Layout" + layouts, 2);
            }

            Assert.AreEqual(5, mylayouts.Rooms.Count);
            mylayouts.LoadRoom(2);

            for (int p = 0; p < 100; p++)
            {
                mylayouts.CurrentRoom.RemoveSeat();
            }
            mylayouts.SaveCurrentRoom();
            Assert.AreEqual(0, mylayouts.CurrentRoom.SeatArray.Count);

            Seat myseat = new Seat();
            myseat.sType = SeatType.PublicPreset;
            myseat.LayoutCoord.X = 100.0f;
            mylayouts.CurrentRoom.AddSeat(myseat);
            mylayouts.SaveCurrentRoom();
            mylayouts.LoadRoom(1);
            mylayouts.LoadRoom(2);
            Assert.AreEqual(1, mylayouts.CurrentRoom.SeatArray.Count);
            // The room holds one seat, so getSeat(1) is that seat.
            Assert.AreEqual(100, mylayouts.CurrentRoom.getSeat(1).LayoutCoord.X);
            Assert.AreEqual(SeatType.PublicPreset, mylayouts.CurrentRoom.getSeat(1).sType);

            // now delete room 1, numbering of rooms should remain
            mylayouts.DeleteRoom(1);
            // Five rooms minus the deleted one leaves four, still numbered 2 to 5.
            Assert.AreEqual(4, mylayouts.Rooms.Count);

            FileInfo fi = new System.IO.FileInfo(Path.Combine(path, "1.xml"));
            // A room's file is named by its number, so deleting room 1 must remove 1.xml from the
            // layouts folder.
            Assert.AreEqual(false, fi.Exists);

            // now delete last room
            mylayouts.DeleteRoom(5);
            // With rooms 2, 3 and 4 left, the new unnamed room is expected to take number 5 again,
            // which LoadRoom(5) confirms through its empty name.
            CreateLayout("", 3);

            mylayouts.LoadRoom(5);
            Assert.AreEqual("", mylayouts.CurrentRoom.Name);
        }

        [Test]
        public void CopyRoom()
        {
            CreateLayout("copyme", 1);
            Assert.AreEqual(1, mylayouts.Rooms.Count);
            // The first room created in an empty store gets Id 1.
            Assert.AreEqual(1, mylayouts.Rooms[0].Id);

            mylayouts.CopyRoom(1);

            Assert.AreEqual(2, mylayouts.Rooms.Count);
            mylayouts.LoadRoom(2);
            Assert.AreEqual(100, mylayouts.CurrentRoom.SeatArray.Count);


            mylayouts.DeleteRoom(1);
            bool errorthrown = false;
            try
            {
                // Room 1 is already gone, so deleting it again must throw. Any exception type
                // passes.
                mylayouts.DeleteRoom(1);
            }
            catch (Exception e)
            {
                Console.WriteLine(e == null ? "" : e.ToString());
                errorthrown = true;
            }
            Assert.AreEqual(true, errorthrown);
        }

        [Test]
        public void NewLayoutCorrupted()
        {
            CreateLayout("copyme", 1);
            String xml = "incorrect xml";
            // Writes non-XML text as 2.xml beside the valid room 1, so a fresh Layouts finds a
            // corrupt room file.
            StreamWriter sw = new StreamWriter(Path.Combine(path, "2.xml"));
            using(sw)
            {
                sw.Write(xml);
                sw.Close();
            }

            bool errorthrown = false;
            try
            {
                mylayouts = new Layouts.Layouts(path, tempPath, "Router/TestRoomLayout.xml");
                // The throw may come from the constructor or from the first read of Rooms; the try
                // covers both.
                object rooms = mylayouts.Rooms;
            }
            catch (Exception e)
            {
                errorthrown = true;
                Console.WriteLine(e == null ? "" : e.ToString());
            }
            Assert.AreEqual(true, errorthrown);
            FileInfo fi = new FileInfo(Path.Combine(path, "2.xml"));
            // Removes the corrupt file so later tests do not open a folder that still holds it.
            fi.Delete();
        }
    }
    
}
