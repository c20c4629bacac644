using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;

namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// Reads microphone frames from a serial port: "^", two address characters, a status character
    /// whose bit 0 means on ('1' or 'E' on, '0' or 'D' off), then anything up to the closing "^".
    /// The address is read as the hex number its characters show ("4a" is preset 74). Seats go on
    /// and off through a Beyer parser, as in DISBeyer: the newest open microphone steers the camera
    /// and the wide shot follows 500 ms after the last one goes off.
    /// </summary>
    public class QuintaRS232 : IMikeAutomation
    {
        protected mikeType _typeofmike = mikeType.BeyerQuintaRS232;
        public string RxBuffer = string.Empty;
        private SerialPort _serial;
        private Beyer _beyer = new Beyer(true);

        public event LogHandler Log;
        public event MoveHandler Move;
        public event MoveHandler WideshotMove;

        public bool MikeAutoOn { get; set; } = true;
        public int Chairman { get; set; }

        // The parser raises the wide-shot move itself, so it holds these two.
        public int Wideshot { get => _beyer.WideShot; set => _beyer.WideShot = value; }
        public bool WideshotOn { get => _beyer.WideShotOn; set => _beyer.WideShotOn = value; }

        /// <summary>
        /// Opens nothing: Connect opens the port. The line settings are those of DISBeyer.
        /// </summary>
        public QuintaRS232(int com, int speed)
            : this()
        {
            _serial = new SerialPort("COM" + com.ToString(), speed, Parity.None, 8, StopBits.One);
            _serial.Handshake = Handshake.None;
            _serial.DataReceived += new SerialDataReceivedEventHandler(SerialPortDataReceived);
        }

        /// <summary>
        /// Relays the parser's moves through this object, so subscribers only attach here.
        /// </summary>
        protected QuintaRS232()
        {
            _beyer.Move += (preset, caption, saveCaption) => { if (Move != null) Move(preset, caption, saveCaption); };
            _beyer.WideshotMove += (preset, caption, saveCaption) => { if (WideshotMove != null) WideshotMove(preset, caption, saveCaption); };
        }

        public void Connect()
        {
            _serial.Open();
        }

        public void Close()
        {
            if (_serial != null && _serial.IsOpen)
                _serial.Close();
        }

        public void SendGetMessage()
        {
            _beyer.MikesOn = new List<int>();
        }

        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            while (_serial.BytesToRead > 0)
            {
                char c = (char)_serial.ReadByte();
                OnLog(c.ToString(), MikeMessageType.Rx);
                RxBuffer += c;
                onRxCharQuinta();
            }
        }

        /// <summary>
        /// Called after each received character. Text before the first "^" is dropped; a frame is
        /// handled once its closing "^" has arrived, and then the buffer is emptied.
        /// </summary>
        protected void onRxCharQuinta()
        {
            int start = RxBuffer.IndexOf('^');
            if (start < 0)
            {
                RxBuffer = string.Empty;
                return;
            }
            RxBuffer = RxBuffer.Substring(start);
            if (RxBuffer.Length < 2 || RxBuffer[RxBuffer.Length - 1] != '^')
                return;
            string frame = RxBuffer.Substring(1, RxBuffer.Length - 2);
            if (frame.Length == 0)
            {
                // "^^": the second "^" starts the next frame.
                RxBuffer = "^";
                return;
            }
            RxBuffer = string.Empty;
            OnLog(string.Empty, MikeMessageType.RxEnd);
            try
            {
                int seat = int.Parse(frame.Substring(0, 2), NumberStyles.HexNumber);
                if ((frame[2] & 1) == 1)
                    _beyer.MikeOn(seat);
                else
                    _beyer.MikeOff(seat);
            }
            catch (Exception exception)
            {
                OnLog("Quinta frame " + frame + ": " + exception.Message, MikeMessageType.Error);
            }
        }

        protected void OnLog(string message, MikeMessageType type)
        {
            if (Log != null)
                Log(message, type);
        }
    }
}
