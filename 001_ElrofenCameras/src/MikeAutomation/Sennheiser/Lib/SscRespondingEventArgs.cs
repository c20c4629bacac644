/*
 * Carries the new value raised by SscCommon.Responding each time IsResponding changes: true on the
 * first message received, false when it is cleared.
 */
using System;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    public class SscRespondingEventArgs : EventArgs
    {
        private bool _responding;

        public SscRespondingEventArgs(bool responding)
        {
            Responding = responding;
        }

        public bool Responding
        {
            get { return _responding; }
            private set { _responding = value; }
        }
    }
}
