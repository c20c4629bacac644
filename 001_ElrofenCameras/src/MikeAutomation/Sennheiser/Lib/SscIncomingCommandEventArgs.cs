/*
 * Carries a received message to IncomingCommand subscribers; setting Handled to true makes
 * SscCommon stop processing it, skipping error reporting and handler dispatch.
 */
using System;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    public class SscIncomingCommandEventArgs : EventArgs
    {
        private bool _handled;
        private string _command;

        public SscIncomingCommandEventArgs(string command)
        {
            Command = command;
        }

        public string Command
        {
            get { return _command; }
            private set { _command = value; }
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }
    }
}
