/*
 * Event data for a seat dragged onto a camera: the IsShot1 flag, the seat and a preset id. The -1
 * initializer is always overwritten, because the only constructor assigns all three values.
 * Handlers may also change each value through its setter.
 */
using System;

namespace Elrofen.Layouts.UI
{
    public class CameraDragEventArgs : EventArgs
    {
        private bool _isShot1;
        private Seat _seat;
        private int _presetID = -1;

        public CameraDragEventArgs(bool isShot1, Seat seat, int presetID)
        {
            _isShot1 = isShot1;
            _seat = seat;
            _presetID = presetID;
        }

        public bool IsShot1
        {
            get { return _isShot1; }
            set { _isShot1 = value; }
        }

        public Seat SelectedSeat
        {
            get { return _seat; }
            set { _seat = value; }
        }

        public int PresetID
        {
            get { return _presetID; }
            set { _presetID = value; }
        }
    }
}
