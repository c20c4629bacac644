/*
 * Event data pairing a seat with a secondary flag. Unlike the drag arguments, it does not derive
 * from EventArgs, and both values can be reassigned after construction.
 */
namespace Elrofen.Layouts.UI
{
    public class ActivateEventArgs
    {
        private bool _secondary;
        private Seat _seat;
        public ActivateEventArgs(Seat seat, bool secondary)
        {
            _secondary = secondary;
            _seat = seat;
        }
        public bool Secondary
        {
            get { return _secondary; }
            set { _secondary = value; }
        }
        public Seat Seat
        {
            get { return _seat; }
            set { _seat = value; }
        }
    }
}
