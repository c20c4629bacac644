/*
 * Stores one camera shot as six integers that XmlSerializer writes as attributes of a single
 * element. The full constructor fills them in the order the properties list them, and isEqual
 * compares all six one by one.
 */
using System.Xml.Serialization;

namespace Elrofen.Layouts
{
    /// <summary>
    /// A camera shot of a seat: camera, pan (X), tilt (Y), zoom (Z), brightness (B) and focus (F),
    /// in the order of CameraControl.ChangePosition.
    /// </summary>
    public class CamCoordinate
    {
        private int _cam;
        private int _x;
        private int _y;
        private int _z;
        private int _b;
        private int _f;
        /// <summary>
        /// Needed by XmlSerializer.
        /// </summary>
        public CamCoordinate()
        {
        }
        /// <summary>
        /// Every argument is an int, so two swapped arguments still compile but store a different
        /// shot.
        /// </summary>
        public CamCoordinate(int cam, int x, int y, int z, int b, int f)
        {
            _cam = cam;
            _x = x;
            _y = y;
            _z = z;
            _b = b;
            _f = f;
        }
        [XmlAttribute] public int Cam
        {
            get { return _cam; }
            set { _cam = value; }
        }
        [XmlAttribute] public int X
        {
            get { return _x; }
            set { _x = value; }
        }
        [XmlAttribute] public int Y
        {
            get { return _y; }
            set { _y = value; }
        }
        [XmlAttribute] public int Z
        {
            get { return _z; }
            set { _z = value; }
        }
        [XmlAttribute] public int B
        {
            get { return _b; }
            set { _b = value; }
        }
        [XmlAttribute] public int F
        {
            get { return _f; }
            set { _f = value; }
        }
        /// <summary>
        /// Compares the six values rather than references, so shots read from separate files match
        /// when all six agree. c2 must not be null, since its properties are read directly.
        /// </summary>
        public bool isEqual(CamCoordinate c2)
        {
            return Cam == c2.Cam && X == c2.X && Y == c2.Y && Z == c2.Z && B == c2.B && F == c2.F;
        }
    }
}
