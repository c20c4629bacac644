#region Using Directives
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;
using Newtonsoft.Json;
using System.Timers;
#endregion Using Directives

namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// Turns microphone on/off packets received over UDP into camera preset moves; the mic number
    /// is passed on directly as the preset number.
    /// </summary>
    public class DCerno : IMikeAutomation
    {
        #region Class member variables

        private int _port = 9050;
        /// <summary>
        /// Keeps switch-on order, so the last entry is the mic that was switched on most recently;
        /// it holds each mic at most once.
        /// </summary>
        private List<int> _mikesOn = new List<int>();
        private int _wideshot = 0;
        private bool _wideshotOn = false;
        private int _lastSwitchedMic = 0;
        private Thread _wideshotThread;
        /// <summary>
        /// Picks the packet format: true reads "mic_status" packets with a numeric uid, false reads
        /// "touchscreen_mics" packets with a hex serial.
        /// </summary>
        private bool _G3Mode;
        private int _chairman = 0;

        //Log handler
        private LogHandler LogEvent;

        //Move Handler
        private MoveHandler MoveEvent;

        //WideshotMove Handler
        private MoveHandler WideshotMoveEvent;

        //Declars a UdpClient
        UdpClient udpServer;
        bool _chairmanAutoOn = true;

        #endregion Class member variables

        #region Constructors and destructors

        /// <summary>
        /// Constructor for the Dcerno Class
        /// </summary>
        public DCerno(int port, bool G3mode)
        {
            this._port = port;
            this._G3Mode = G3mode;
        }
        #endregion Constructors and destructors

        #region Events

        #region public Log event handler

        public event LogHandler Log
        {
            add
            {
                // Lock-free subscribe: repeat the combine until no other thread has swapped the
                // delegate between the read and the CompareExchange.
                LogHandler handler = LogEvent;
                LogHandler Original;
                do
                {
                    Original = handler;
                    LogHandler Replacement = (LogHandler)System.Delegate.Combine(Original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref LogEvent, Replacement, Original);
                } while (handler != Original);
            }

            remove
            {
                // Same retry loop as add, but with Delegate.Remove, so concurrent unsubscribes are
                // not lost.
                LogHandler handler = LogEvent;
                LogHandler Original;
                do
                {
                    Original = handler;
                    LogHandler Replacement = (LogHandler)System.Delegate.Remove(Original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref LogEvent, Replacement, Original);
                } while (handler != Original);
            }
        }
        #endregion

        #region public Move event handler

        public event MoveHandler Move
        {
            add
            {
                // Same CompareExchange retry as the Log event, so a concurrent add or remove is
                // never overwritten.
                MoveHandler handler = MoveEvent;
                MoveHandler Original;
                do
                {
                    Original = handler;
                    MoveHandler Replacement = (MoveHandler)System.Delegate.Combine(Original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref MoveEvent, Replacement, Original);
                } while (handler != Original);
            }

            remove
            {
                MoveHandler handler = MoveEvent;
                MoveHandler Original;
                do
                {
                    Original = handler;
                    MoveHandler Replacement = (MoveHandler)System.Delegate.Remove(Original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref MoveEvent, Replacement, Original);
                } while (handler != Original);
            }
        }
        #endregion

        #region public WideshotMove event handler

        public event MoveHandler WideshotMove
        {
            add
            {
                // Same CompareExchange retry as the Log event.
                MoveHandler handler = WideshotMoveEvent;
                MoveHandler Original;
                do
                {
                    Original = handler;
                    MoveHandler Replacement = (MoveHandler)System.Delegate.Combine(Original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref WideshotMoveEvent, Replacement, Original);
                } while (handler != Original);
            }

            remove
            {
                MoveHandler handler = WideshotMoveEvent;
                MoveHandler Original;
                do
                {
                    Original = handler;
                    MoveHandler Replacement = (MoveHandler)System.Delegate.Remove(Original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref WideshotMoveEvent, Replacement, Original);
                } while (handler != Original);
            }
        }
        #endregion

        #endregion Events

        #region IMikeAutomation Members

        /// <summary>
        /// Connects to the Dcerno instance
        /// </summary>
        public void Connect()
        {
            //Creates a IPEndPoint to record the IP Address and port number of the sender.
            IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, _port);
            // Binding to IPAddress.Any accepts packets from any sender on _port; a second Connect
            // without Close fails because the port is already bound.
            udpServer = new UdpClient(RemoteIpEndPoint);
            //Must use BeginReceive if you want to receive acsynchronously
            udpServer.BeginReceive(new AsyncCallback(ReceiveCallback), new object[] { RemoteIpEndPoint, udpServer });
        }

        /// <summary>
        /// Callback routine for the Udp connection
        /// </summary>
        /// <param name="ar">The IAsyncResult to get response from</param>
        public void ReceiveCallback(IAsyncResult ar)
        {
            // An exception while receiving ends the receive loop, because the BeginReceive at the
            // bottom is then never reached; a malformed packet is caught on its own below.
            try
            {
                //Gets the UdpClient from the asyncState of the ar parameter.
                UdpClient u = (UdpClient)((System.Object[])ar.AsyncState)[1];
                //Gets the IPEndPoint from the asyncState of the ar parameter.
                IPEndPoint e = (System.Net.IPEndPoint)((object[])ar.AsyncState)[0];
                //Gets a byte array containing the incomng bytes from the server
                //and also fills the endpoint with the servers IP address and port.
                byte[] response = u.EndReceive(ar, ref e);
                //Converts to response from bytes to ASCII.
                string strReceived = System.Text.Encoding.ASCII.GetString(response);
                Console.WriteLine("Received: {0}", strReceived);
                OnLog(strReceived, MikeMessageType.Rx);
                OnLog(string.Empty, MikeMessageType.RxEnd);
                try
                {
                    // The topic match ignores case, but in this branch the JSON itself is parsed as
                    // received.
                    if(!_G3Mode && strReceived.ToLower().StartsWith("{\"topic\":\"touchscreen_mics\""))
                    {
                        TouchscreenMicResponse touchscreenResponse = JsonConvert.DeserializeObject<TouchscreenMicResponse>(strReceived);
                        // The serial is hex text, so "1A" gives mic 26; a serial that is not hex
                        // throws and the packet is skipped.
                        int mic = int.Parse(touchscreenResponse.Serial, System.Globalization.NumberStyles.HexNumber);
                        bool microphoneStatus = touchscreenResponse.Status == 1;
                        MicSwitched(mic, microphoneStatus);
                    }
                    if(_G3Mode && strReceived.ToLower().StartsWith("{\"topic\":\"mic_status\""))
                    {
                        // The whole packet is lower-cased before parsing, and "uid" and "status" are
                        // matched in that lower-case form.
                        MicResponse micResponse = JsonConvert.DeserializeObject<MicResponse>(strReceived.ToLower());
                        int mic = micResponse.Uid;
                        bool microphoneStatus = micResponse.Status == 1;
                        MicSwitched(mic, microphoneStatus);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception = " + ex);
                    OnLog(ex.Message, MikeMessageType.Error);
                }
                //Go back to listening for a UDP packet
                udpServer.BeginReceive(new AsyncCallback(ReceiveCallback), new object[] { e, u });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception = " + ex);
                OnLog(ex.Message, MikeMessageType.Error);
            }
        }
        //Internal method that takes response from the Udpserver and manipulates the mics.
        private void MicSwitched(int mic, bool microphoneStatus)
        {
            try
            {
                // A mic switching on cancels any pending wideshot, so the camera is not sent wide
                // after it has already moved to the speaker.
                if (microphoneStatus)//Mic on
                {
                    if (_wideshotThread != null && _wideshotThread.IsAlive)
                    {
                        _wideshotThread.Abort();
                    }
                    bool alreadyInList = false;
                    foreach (int i in _mikesOn)
                    {
                        if (i == mic)
                        {
                            alreadyInList = true;
                            break;
                        }
                    }
                    // A repeated "on" for the same mic still moves the camera, but does not add a
                    // second list entry.
                    if (!alreadyInList)
                    {
                        _mikesOn.Add(mic);
                    }
                    OnMove(mic, string.Empty, false);
                    _lastSwitchedMic = mic;
                }
                else //Mic off
                {
                    bool inlist = false;
                    int index = 0;
                    foreach (int i in _mikesOn)
                    {
                        if (i == mic)
                        {
                            inlist = true;
                            break;
                        }
                        index++;
                    }
                    // An "off" for a mic that is not in the list is ignored and moves nothing.
                    if (inlist)
                    {
                        _mikesOn.RemoveAt(index);
                        if (_mikesOn.Count == 0)//No mics left on
                        {
                            if (_wideshotOn)
                            {
                                if (_wideshotThread != null && _wideshotThread.IsAlive)
                                {
                                    _wideshotThread.Abort();
                                }
                                // Waits 500 ms before the wideshot move, so a mic switched on
                                // straight away can abort it and go directly to its own preset.
                                _wideshotThread = new Thread(delegate()
                                {
                                    try
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        OnWideshotMove(_wideshot, string.Empty, false);
                                    }
                                    catch (ThreadAbortException)
                                    {
                                        //Thread aborted, do nothing.
                                        Console.Write("Aborted timer for wideshot");
                                    }
                                });
                                _wideshotThread.Start();
                            }
                        }
                        else
                        {
                            if (_wideshotThread != null && _wideshotThread.IsAlive)
                            {
                                _wideshotThread.Abort();
                            }
                            // With other mics still on, the camera goes back to the one switched
                            // on most recently, e.g. list [3, 7, 5] after 9 turns off moves to 5.
                            int lastMicEnabled = _mikesOn[_mikesOn.Count - 1];
                            OnMove(lastMicEnabled, string.Empty, false);
                            _lastSwitchedMic = lastMicEnabled;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception = " + ex);
                OnLog(ex.Message, MikeMessageType.Error);
            }

        }

        /// <summary>
        /// Closes the current Udp connection
        /// </summary>
        public void Close()
        {
            if (udpServer != null)
            {
                udpServer.Close();
            }

        }

        /// <summary>
        /// A list with all mics on
        /// </summary>
        public List<int> MikesOn
        {
            get { return _mikesOn; }
            set { _mikesOn = value; }
        }

        /// <summary>
        /// The preset you want to send mics to after the wait, if enabled
        /// </summary>
        public int Wideshot
        {
            get { return _wideshot; }
            set { _wideshot = value; }
        }

        /// <summary>
        /// Sets if the wideshot function is enabled
        /// </summary>
        public bool WideshotOn
        {
            get { return _wideshotOn; }
            set { _wideshotOn = value; }
        }

        /// <summary>
        /// The chairman preset
        /// </summary>
        public int Chairman
        {
            get
            {
                return _chairman;
            }
            set
            {
                _chairman = value;
            }
        }

        /// <summary>
        /// If mike handler should do anything to switch view when microphone hit or not, a manual surveillance handler might be more suitable
        /// </summary>
        public bool MikeAutoOn
        {
            get
            {
                return _chairmanAutoOn;
            }
            set
            {
                _chairmanAutoOn = value;
            }
        }

        /// <summary>
        /// Only clears the tracked mics here; nothing is sent to the device.
        /// </summary>
        public void SendGetMessage()
        {
            _mikesOn = new List<int>();
        }

        #endregion

        #region relaying methods

        /// <summary>
        /// Private method to handle the Log event
        /// </summary>
        /// <param name="message">The message of the LogEvent</param>
        /// <param name="type">The MikeMessageType of the LogEvent</param>
        protected void OnLog(string message, MikeMessageType type)
        {
            if (LogEvent != null)
            {
                LogEvent(message, type);
            }
        }

        /// <summary>
        /// Private method to handle the Move event
        /// </summary>
        /// <param name="preset">The towards preset of the MoveEvent</param>
        /// <param name="caption">Otherwise caption text</param>
        /// <param name="saveCaption">If the caption for the preset should be saved</param>
        protected void OnMove(int preset, string caption, bool saveCaption)
        {
            if (MoveEvent != null)
            {
                MoveEvent(preset, caption, saveCaption);
            }
        }

        /// <summary>
        /// Private method to handle the WideshotMove event
        /// </summary>
        /// <param name="preset">The towards preset of the WideshotMove</param>
        /// <param name="caption">Otherwise caption text</param>
        /// <param name="saveCaption">If the caption for the preset should be saved</param>
        protected void OnWideshotMove(int preset, string caption, bool saveCaption)
        {
            if (WideshotMoveEvent != null)
            {
                WideshotMoveEvent(preset, caption, saveCaption);
            }
        }
        #endregion

        sealed class TouchscreenMicResponse
        {
            [JsonProperty("serial")]
            public string Serial { get; set; }

            [JsonProperty("status")]
            public int Status { get; set; }

            [JsonProperty("totalMicOn")]
            public int TotalMicOn { get; set; }

            [JsonProperty("totalMicReq")]
            public int TotalMicReq { get; set; }
        }

        sealed class MicResponse
        {
            [JsonProperty("uid")]
            public int Uid { get; set; }

            [JsonProperty("status")]
            public int Status { get; set; }
        }
    }
}
