// Stand-in for the ATEM switcher binding (ATEMWorldCasterMultiFormat over the switcher maker's
// SDK), which NuGet here does not serve. No switcher is reached: it keeps the program and preview
// inputs, raises InputChanged when the program input changes, and logs each
// command (fade to black and downstream key 1 too). It implements the part's ISwitcher, so it is compiled into
// Elrofen.Cameras (ElrofenCameras.csproj links it), not into Elrofen.Stubs.
using System;

namespace Elrofen.Cameras.Serial.Switcher
{
    public class ATEMWorldCasterMultiFormat : ISwitcher
    {
        public event SwitchLogHandler Log;
        public event SwitchInputHandler InputChanged;

        readonly string address;
        readonly bool cutTransition;
        readonly int mixRate;
        readonly bool overlay;
        // The switcher input that camera 1 is on; camera n is on input firstInput + n - 1.
        readonly int firstInput;
        switcherType st;
        bool working = true;
        int program = 1;
        int preview = 1;

        public ATEMWorldCasterMultiFormat(string address, bool cutTransition, int mixRate, bool overlay, int firstInput, switcherType type)
        {
            this.address = address;
            this.cutTransition = cutTransition;
            this.mixRate = mixRate;
            this.overlay = overlay;
            this.firstInput = firstInput;
            st = type;
        }

        protected void OnLog(string message, LogMessageType type)
        {
            if (Log != null) Log(message, type);
        }

        public void Open(bool reconnect = false)
        {
            if (string.IsNullOrEmpty(address)) throw new Exception("No ATEM switcher address");
            OnLog("Connected to " + st + " at " + address + (overlay ? ", overlay on" : ""), LogMessageType.Rx);
        }

        public void Close()
        {
            OnLog("Disconnected from " + address, LogMessageType.Rx);
        }

        public bool Working
        {
            get { return working; }
            set { working = value; }
        }

        public switcherType SwitcherType
        {
            get { return st; }
            set { st = value; }
        }

        /// <summary>
        /// Program: the camera is put on preview and taken by a cut or a mix, so the old program
        /// input is left on preview.
        /// </summary>
        public int Index
        {
            get { return program; }
            set
            {
                if (value == program) return;
                preview = program;
                program = value;
                OnLog("Tx: " + (cutTransition ? "cut" : "mix (" + mixRate + " frames)") + " to input " + (firstInput + value - 1), LogMessageType.Tx);
                if (InputChanged != null) InputChanged(value);
            }
        }

        public int Index2
        {
            get { return preview; }
            set
            {
                preview = value;
                OnLog("Tx: preview input " + (firstInput + value - 1), LogMessageType.Tx);
            }
        }

        // An HD video mode: 1080 lines of 1920 pixels.
        public int GetVideoHeight()
        {
            return 1080;
        }

        public int GetVideoWidth()
        {
            return 1920;
        }

        public void SetBlack(bool black)
        {
            OnLog("Tx: fade to black " + (black ? "on" : "off"), LogMessageType.Tx);
        }

        public bool DSK1OnAir
        {
            set { OnLog("Tx: DSK1 " + (value ? "on air" : "off air"), LogMessageType.Tx); }
        }

        /// <summary>
        /// A still for the media player: one 32-bit pixel per point of the video mode.
        /// </summary>
        public void UploadMedia(byte[] frame)
        {
            OnLog("Tx: media frame of " + frame.Length + " bytes", LogMessageType.Tx);
        }
    }
}
