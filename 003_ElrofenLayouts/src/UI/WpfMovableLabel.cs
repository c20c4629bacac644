using System.Windows.Controls;

namespace Elrofen.Layouts.UI
{
    /// <summary>
    /// A seat's label on a layout: it shows the seat's preset number and knows its seat type.
    /// </summary>
    public class WpfMovableLabel : Label
    {
        private SeatType _seatType = SeatType.SpeakerPreset;
        private int _presetID;

        public SeatType SeatType
        {
            get { return _seatType; }
            set { _seatType = value; }
        }
        public int presetID
        {
            get { return _presetID; }
            set
            {
                _presetID = value;
                Content = value;
            }
        }
    }
}
