/*
 * Connects a microphone panel on a serial port to the automation class this one extends. Received
 * bytes are appended one at a time to a text buffer, which is handed to a Beyer parser that
 * returns the buffer to keep. The parser's log, move and wideshot events are relayed through the
 * base class's raise methods. The wideshot settings are written to both the base fields and the
 * parser so the two agree.
 */
#region Using Directives
using System;
using System.IO.Ports;
using System.Collections.Generic;
#endregion Using Directives

namespace Elrofen.Cameras.MikeAutomation
{
    public class DISBeyer : DISWebServiceAuto
    {
        #region Class member variables

        //Used to set turned on mics
        List<int> _mikes = new List<int>();
        //Serial port to communicate with
        SerialPort _serial = new SerialPort();
        string _receivedString = string.Empty;

        Beyer _beyer = new Beyer(true);

        #endregion Class member variables
        public DISBeyer(int com, int speed, int socketport) : base(socketport, true)
        {
            // A com value of 3 gives "COM3".
            _serial.PortName = "COM" + com.ToString();
            _serial.BaudRate = speed;
            _serial.Handshake = Handshake.None;
            _serial.Parity = Parity.None;
            _serial.StopBits = StopBits.One;
            _serial.DataReceived += new SerialDataReceivedEventHandler(SerialPortDataReceived);
            _serial.ErrorReceived += new SerialErrorReceivedEventHandler((o, c) => OnLog(c.EventType.ToString() + " Other microphone type? " + c.ToString(), MikeMessageType.Error));

            _beyer.Log += new LogHandler((message, type) => OnLog(message, type));
            _beyer.Move += new MoveHandler((preset, caption, saveCaption) => OnMove(preset, caption, saveCaption));
            _beyer.WideshotMove += new MoveHandler(_beyer_WideshotMove);
        }

        private void _beyer_WideshotMove(int preset, string caption, bool saveCaption)
        {
            OnWideshotMove(preset, caption, saveCaption);
        }

        /// <summary>
        /// The base connection opens before the serial port, so if Open throws, base.Connect has
        /// already run.
        /// </summary>
        public override void Connect()
        {
            base.Connect();
            _serial.Open();
        }

        public override void Close()
        {
            base.Close();
            _serial.Close();
        }

        public override bool WideshotOn
        {
            get
            {
                return _wideshotOn;
            }
            set
            {
                _beyer.WideShotOn = value;
                _wideshotOn = value;
            }
        }

        public override int Wideshot
        {
            get
            {
                return _wideshot;
            }
            set
            {
                _beyer.WideShot = value;
                _wideshot = value;
            }
        }

        private void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte b = 0;
            // Reads every byte waiting now. The event can fire on a thread other than the
            // caller's.
            while (_serial.BytesToRead > 0)
            {
                b = (byte)_serial.ReadByte();
                try
                {
                    _receivedString += ((char)b).ToString();
                    OnLog(((char)b).ToString(), MikeMessageType.Rx);
                    // At 1001 characters the first 950 are dropped, leaving the newest 51.
                    if(_receivedString.Length > 1000)
                    {
                        _receivedString = _receivedString.Substring(950);
                    }
                    // The parser's return value replaces the buffer. If the parser throws, the
                    // character just added stays for the next call.
                    _receivedString = _beyer.OnRxCharBeyer(_receivedString);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }
    }
}
