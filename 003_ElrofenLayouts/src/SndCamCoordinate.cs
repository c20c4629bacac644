/*
 * Extends a camera coordinate with an Active flag that defaults to false and is written as an XML
 * attribute.
 */
using System.Xml.Serialization;

namespace Elrofen.Layouts
{
    public class SndCamCoordinate:CamCoordinate
    {
        bool _active=false;
        public SndCamCoordinate():base(){;}
        public SndCamCoordinate(int cam, int x, int y, int z, int b, int f, bool active):base(cam,x,y,z,b,f)
        {
            _active=active;
        }
        [XmlAttribute] public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }
        /// <summary>
        /// This overload is chosen only for a SndCamCoordinate argument. A call through a
        /// CamCoordinate reference runs just the base comparison and ignores Active.
        /// </summary>
        public bool isEqual(SndCamCoordinate s2)
        {
            return base.isEqual(s2)&&Active==s2.Active;
        }
    }
}
