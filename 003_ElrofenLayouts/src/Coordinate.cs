/*
 * Holds X and Y as floats that XmlSerializer writes as attributes; the parameterless constructor,
 * which leaves both at 0, lets XmlSerializer create it when reading.
 */
using System.Xml.Serialization;

namespace Elrofen.Layouts
{
    /// <summary>
    /// A seat's position on the layout picture.
    /// </summary>
    public class Coordinate
    {
        private float _x;
        private float _y;
        public Coordinate()
        {
        }
        public Coordinate(float x, float y)
        {
            _x = x;
            _y = y;
        }
        [XmlAttribute] public float X
        {
            get { return _x; }
            set { _x = value; }
        }
        [XmlAttribute] public float Y
        {
            get { return _y; }
            set { _y = value; }
        }
    }
}
