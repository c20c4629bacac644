/*
 * Holds one seat of a room layout in a form XmlSerializer can write and read back. The
 * parameterless constructor and the public get/set pairs are what the serializer uses, and every
 * field starts from a default so a freshly built seat serializes with usable values. Id, sType and
 * MappingId become XML attributes, while the layout point and the two camera coordinates become
 * child elements. isEqual compares a seat field by field against another.
 */
using System.Xml.Serialization;

// need to serialize Layout, so demands some properties (which is not usually the case)
namespace Elrofen.Layouts
{
    [System.Serializable()]
    public class Seat
    {
        private int _id;
        private Coordinate _LayoutCoord = new Coordinate(0.0F, 0.0F);
        private CamCoordinate _CamCoord = new CamCoordinate(1, 0, 0, 0, -1, 0);
        /// <summary>
        /// The secondary camera coordinate starts with its Active flag false.
        /// </summary>
        private SndCamCoordinate _Cam2Coord = new SndCamCoordinate(1, 0, 0, 0, -1, -1, false);
        private SeatType _sType = SeatType.SpeakerPreset;
        private int _profile;
        private int _preset;
        private string _description = "";
        /// <summary>
        /// Starts at -1, unlike the other integer fields, which start at 0.
        /// </summary>
        private int mappingId = -1;
        private string speakerFullName = "";
        public Seat()
        {
        }
        public Seat(int preset)
        {
            this._preset = preset;
        }
        [XmlAttribute] public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        [XmlAttribute] public SeatType sType
        {
            get { return _sType; }
            set { _sType = value; }
        }
        [XmlAttribute]
        public int MappingId
        {
            get { return mappingId; }
            set { mappingId = value; }
        }
        public Coordinate LayoutCoord
        {
            get { return _LayoutCoord; }
            set { _LayoutCoord = value; }
        }
        public CamCoordinate CamCoord
        {
            get { return _CamCoord; }
            set { _CamCoord = value; }
        }
        public SndCamCoordinate Cam2Coord
        {
            get { return _Cam2Coord; }
            set { _Cam2Coord = value; }
        }
        public int ProfileId
        {
            get { return _profile; }
            set { _profile = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string SpeakerFullName
        {
            get { return speakerFullName; }
            set { speakerFullName = value; }
        }
        /// <summary>
        /// Each camera coordinate is compared through its own isEqual, and the layout point only by
        /// X and Y. SpeakerFullName and _preset are not compared, so two seats that differ only in
        /// speaker name count as equal. Because Cam2Coord is typed as SndCamCoordinate, its
        /// overload runs here and the Active flags must match too.
        /// </summary>
        public bool isEqual(Seat s2)
        {
            return (Cam2Coord.isEqual(s2.Cam2Coord) && CamCoord.isEqual(s2.CamCoord)
                    && Description.Equals(s2.Description) && Id == s2.Id && LayoutCoord.X == s2.LayoutCoord.X && LayoutCoord.Y == s2.LayoutCoord.Y
                    && ProfileId == s2.ProfileId && sType == s2.sType && MappingId == s2.MappingId);
        }
    }
}
