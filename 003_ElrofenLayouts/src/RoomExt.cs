namespace Elrofen.Layouts
{
    /// <summary>
    /// A room layout with its seats and the settings that EditLayoutForm edits. The defaults lie
    /// inside the form's ranges.
    /// </summary>
    public class RoomExt : Room
    {
        private SeatArray _seatArray = new SeatArray();
        private int _chairman = 1;
        private int _wideshot = 1;
        private bool _wideshotOn;
        private bool _micMapping;
        private bool _micMappingGlobal = true;
        private bool _showCaption;
        private int _seatsWidth = 40;
        private int _seatsHeight = 40;
        private bool _dropShadow;
        /// <summary>
        /// -1 leaves the microphone system unchanged.
        /// </summary>
        private int _micSystemIndex = -1;

        public SeatArray SeatArray
        {
            get { return _seatArray; }
            set { _seatArray = value; }
        }
        public int Chairman
        {
            get { return _chairman; }
            set { _chairman = value; }
        }
        public int Wideshot
        {
            get { return _wideshot; }
            set { _wideshot = value; }
        }
        public bool WideshotOn
        {
            get { return _wideshotOn; }
            set { _wideshotOn = value; }
        }
        public bool MicMapping
        {
            get { return _micMapping; }
            set { _micMapping = value; }
        }
        public bool MicMappingGlobal
        {
            get { return _micMappingGlobal; }
            set { _micMappingGlobal = value; }
        }
        public bool ShowCaption
        {
            get { return _showCaption; }
            set { _showCaption = value; }
        }
        public int SeatsWidth
        {
            get { return _seatsWidth; }
            set { _seatsWidth = value; }
        }
        public int SeatsHeight
        {
            get { return _seatsHeight; }
            set { _seatsHeight = value; }
        }
        public bool DropShadow
        {
            get { return _dropShadow; }
            set { _dropShadow = value; }
        }
        public int MicSystemIndex
        {
            get { return _micSystemIndex; }
            set { _micSystemIndex = value; }
        }
        /// <summary>
        /// Adds a seat at the end; NumberOfSeats follows the seat count.
        /// </summary>
        public void AddSeat(Seat seat)
        {
            _seatArray.Add(seat);
            NumberOfSeats = _seatArray.Count;
        }
        /// <summary>
        /// Removes the last seat; NumberOfSeats follows the seat count.
        /// </summary>
        public void RemoveSeat()
        {
            _seatArray.Remove();
            NumberOfSeats = _seatArray.Count;
        }
        /// <summary>
        /// Seat number n, counted from 1.
        /// </summary>
        public Seat getSeat(int n)
        {
            return _seatArray[n - 1];
        }
    }
}
