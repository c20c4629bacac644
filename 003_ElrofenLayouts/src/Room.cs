using System.Drawing;
using System.Xml.Serialization;

namespace Elrofen.Layouts
{
    /// <summary>
    /// A room layout as the layout lists show it; RoomExt adds its seats and settings.
    /// </summary>
    public class Room
    {
        private int _id;
        private string _name = "";
        private int _numberOfSeats = 1;
        private int _numCameras = 1;
        private string _pictureName = "";
        private Image _picture;

        [XmlAttribute] public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int NumberOfSeats
        {
            get { return _numberOfSeats; }
            set { _numberOfSeats = value; }
        }
        public int NumCameras
        {
            get { return _numCameras; }
            set { _numCameras = value; }
        }
        /// <summary>
        /// File name of the layout picture in the graphics folder.
        /// </summary>
        public string PictureName
        {
            get { return _pictureName; }
            set { _pictureName = value; }
        }
        /// <summary>
        /// The picture in memory; null until one is loaded, and then the lists load PictureName.
        /// </summary>
        [XmlIgnore] public Image Picture
        {
            get { return _picture; }
            set { _picture = value; }
        }
        /// <summary>
        /// The WPF layout list shows a room by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
