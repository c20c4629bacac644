using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Threading;

namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// Reads microphone frames from a serial port: "^", two address characters, a status character
    /// whose bit 0 means on ('1' or 'E' on, '0' or 'D' off), then anything up to the closing "^".
    /// The address is read as the hex number its characters show ("4a" is preset 74). Like Beyer,
    /// the newest open microphone steers the camera and the wide shot follows 500 ms after the
    /// last one goes off.
    /// </summary>
    public class QuintaRS232 : IMikeAutomation
    {
        protected mikeType _typeofmike = mikeType.BeyerQuintaRS232;
        public string RxBuffer = string.Empty;
        private SerialPort _serial;
        private List<int> _mikesOn = new List<int>();
        private Thread _waitForWideShotThread;

        public event LogHandler Log;
        public event MoveHandler Move;
        public event MoveHandler WideshotMove;

        public bool MikeAutoOn { get; set; } = true;
        public int Wideshot { get; set; }
        public bool WideshotOn { get; set; }
        public int Chairman { get; set; }

        /// <summary>
        /// Opens nothing: Connect opens the port. The line settings are those of DISBeyer.
        /// </summary>
        public QuintaRS232(int com, int speed)
        {
            _serial = new SerialPort("COM" + com.ToString(), speed, Parity.None, 8, StopBits.One);
            _serial.Handshake = Handshake.None;
            _serial.DataReceived += new SerialDataReceivedEventHandler(SerialPortDataReceived);
        }

        protected QuintaRS232()
        {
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
            _mikesOn = new List<int>();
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
                    MikeOn(seat);
                else
                    MikeOff(seat);
            }
            catch (Exception exception)
            {
                OnLog("Quinta frame " + frame + ": " + exception.Message, MikeMessageType.Error);
            }
        }

        private void MikeOn(int seat)
        {
            if (_waitForWideShotThread != null && _waitForWideShotThread.IsAlive)
                _waitForWideShotThread.Abort();
            if (!_mikesOn.Contains(seat))
                _mikesOn.Add(seat);
            OnMove(seat, string.Empty, false);
        }

        private void MikeOff(int seat)
        {
            if (!_mikesOn.Remove(seat))
                return;
            if (_waitForWideShotThread != null && _waitForWideShotThread.IsAlive)
                _waitForWideShotThread.Abort();
            if (_mikesOn.Count > 0)
            {
                OnMove(_mikesOn[_mikesOn.Count - 1], string.Empty, false);
            }
            else if (WideshotOn)
            {
                _waitForWideShotThread = new Thread(WaitForWideShot);
                _waitForWideShotThread.Start();
            }
        }

        private void WaitForWideShot()
        {
            try
            {
                Thread.Sleep(500);
                if (WideshotMove != null)
                    WideshotMove(Wideshot, string.Empty, false);
            }
            catch (ThreadAbortException)
            {
                Console.Write("Quinta wide shot cancelled");
            }
        }

        protected void OnLog(string message, MikeMessageType type)
        {
            if (Log != null)
                Log(message, type);
        }

        protected void OnMove(int preset, string caption, bool saveCaption)
        {
            if (Move != null)
                Move(preset, caption, saveCaption);
        }
    }
}
