/*
 * Carries the text of a message reported through SscCommon.Errors, trimmed of NUL, CR and LF at
 * both ends.
 */
using System;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    public class SscErrorEventArgs : EventArgs
    {
        private string _json;

        public SscErrorEventArgs(string json)
        {
            Json = json;
        }

        public string Json
        {
            get { return _json; }
            private set { _json = value; }
        }
    }
}
