#region Using Directives
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Timers;
using System.Linq;
#endregion Using Directives

namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// TCP client for the microphone panel; it polls LED states with "getled" and moves the camera
    /// to the switched mic.
    /// </summary>
    public class DIS5900 : IMikeAutomation
    {
        #region Class constants

        /// <summary>
        /// These fields are static, so every DIS5900 instance shares the same mic list and wait
        /// handles.
        /// </summary>
        private static ManualResetEvent connectDone = new ManualResetEvent(false);
        private static ManualResetEvent sendDone = new ManualResetEvent(false);
        private static ManualResetEvent receiveDone = new ManualResetEvent(false);
        private static List<int> _listOfTurnedOnMics = new List<int>();


        // ReSharper disable InconsistentNaming
        private static string _disRxMicOn = "AVER-LED2";
        private static string _disRxEndResponse = "!";
        private static string _disTxMicStatus = "getled";
        private static string _disRxMicStatus = "HIGH";
        private static string _disRxMicStatus2 = "LOW";

        #endregion Class constants

        #region Class member variables

        private string _ipAddress = String.Empty;
        private int _port = -1;
        private bool _isMikeAutoEnabled = false;
        private bool _wideshotOn = false;
        private int _wideshotPreset = 0;
        private int _chairman = 0;

        private System.Timers.Timer _heartbeat;
        private int _heartbeatCounter = 0;

        //Socket to communicate with the panel
        private Socket _client;
        //flag to remove socket from communication
        private bool _connected;

        //Log handler
        private LogHandler LogEvent;

        //Move Handler
        private MoveHandler MoveEvent;

        //Move wideshot Handler
        private MoveHandler WideshotMoveEvent;

        #endregion Class member variables

        #region Constructors and destructors

        /// <summary>
        /// Constructor for the Dis5900 class
        /// </summary>
        /// <param name="port">The port that the microphone panel listens request to</param>
        /// <param name="IPAddress">The IP address to the microphone panel</param>
        public DIS5900(string IPAddress, int Port)
        {
            this._ipAddress = IPAddress;
            this._port = Port;
        }

        #endregion Constructors and destructors

        #region Events

        #region public Log event handler

        public event LogHandler Log
        {
            add
            {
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
        /// If mike handler should do anything to switch view when microphone hit or not, a manual surveillance handler might be more suitable
        /// </summary>
        public bool MikeAutoOn
        {
            get
            {
                return _isMikeAutoEnabled;
            }
            set
            {
                _isMikeAutoEnabled = value;
            }
        }

        /// <summary>
        /// The preset you want to send mics to after the wait, if enabled
        /// </summary>
        public int Wideshot
        {
            get
            {
                return _wideshotPreset;
            }
            set
            {
                _wideshotPreset = value;
            }
        }

        /// <summary>
        /// Sets if the wideshot function is enabled
        /// </summary>
        public bool WideshotOn
        {
            get
            {
                return _wideshotOn;
            }
            set
            {
                _wideshotOn = value;
            }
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
        /// A list with all mics on
        /// </summary>
        public List<int> ListOfTurnedOnMics
        {
            get { return _listOfTurnedOnMics; }
        }

        #region IMikeAutomation Members

        /// <summary>
        /// Explicit interface members pass straight through to the public ones, so both paths share
        /// the same handlers and flag.
        /// </summary>
        event MoveHandler IMikeAutomation.Move
        {
            add { Move += value; }
            remove { Move -= value; }
        }

        bool IMikeAutomation.MikeAutoOn
        {
            get
            {
                return _isMikeAutoEnabled;
            }
            set
            {
                _isMikeAutoEnabled = value;
            }
        }

        #endregion
        #endregion

        #region TCP client

        public void SendGetMessage()
        {
            // Check  whether the _client is connected.
            if (_client.Connected == true)
            {
                // Calls the Send method.
                Send(_client, _disTxMicStatus + Environment.NewLine);
            }

        }

        /// <summary>
        /// Closes connection to panel
        /// </summary>
        public void Close()
        {
            _connected = false;
            if (_client != null && _client.Connected)
            {
                _client.Shutdown(SocketShutdown.Both);
                // The shared mic list is cleared only when the socket was still connected.
                _listOfTurnedOnMics.Clear();
                _client.Close();
                _client = null;
            }
            if (_heartbeat != null)
            {
                _heartbeat.Stop();
            }
        }

        /// <summary>
        /// Connect to the panel
        /// </summary>
        public void Connect()
        {
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(_ipAddress), _port);

            // Create a TCP/IP socket.
            _client = new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.Tcp);
            // Connect to the remote endpoint.
            _client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            _client.BeginConnect(remoteEP, ConnectCallback, _client);

        }

        /// <summary>
        /// Callback for asynchronus communication to the panel
        /// </summary>
        /// <param name="ar">The IAsyncResult from the socket</param>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;
                // Complete sending the data to the remote device.
                client.EndSend(ar);
                sendDone.Set();
            }
            catch (Exception ex)
            {
                OnLog(MikeMessageType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Method to send commands to the panel
        /// </summary>
        /// <param name="client">The communitator socket</param>
        /// <param name="data">The command to send</param>
        private void Send(Socket client, string data)
        {
            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = Encoding.ASCII.GetBytes(data);
            // Begin sending the data to the remote device.
            try
            {
                client.BeginSend(byteData, 0, byteData.Length, 0, SendCallback, client);
                // Every send clears the mic list, because the status reply to "getled" rebuilds it
                // from scratch.
                if (_listOfTurnedOnMics.Count > 0)
                {
                    _listOfTurnedOnMics.Clear();
                }
                OnLog(MikeMessageType.Tx, data);
            }
            catch (SocketException sEx)
            {
                OnLog(MikeMessageType.Error, sEx.ToString());
                //Det idn är ett försök att reconnecta...
                ReconnectIfDisconnected();
            }
        }

        /// <summary>
        /// Callback for asynchronus communication to the panel
        /// </summary>
        /// <param name="ar">The IAsyncResult from the socket</param>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;
                // Set before the heartbeat starts, since the heartbeat and ReconnectIfDisconnected
                // do nothing while this is false.
                _connected = true;
                // Stops the old timer on reconnect, so only one heartbeat runs at a time. It starts
                // before the connection completes, so a panel that cannot be reached at the first
                // connect is tried again like one that was lost.
                if (_heartbeat != null)
                {
                    _heartbeat.Stop();
                }
                _heartbeat = new System.Timers.Timer();
                _heartbeat.Interval = 10000;
                _heartbeat.Elapsed += new ElapsedEventHandler((o, c) =>
                {
                    if (_connected)
                    {
                        // The timer fires every 10 s and the counter starts at 0, so a status poll
                        // goes out on the first tick and then every 90 s; the connection check
                        // runs on every tick.
                        if (_heartbeatCounter++ % 9 == 0)
                        {
                            SendGetMessage();
                        }
                        ReconnectIfDisconnected();
                    }
                });
                _heartbeat.Start();
                // Complete the connection.
                client.EndConnect(ar);

                // Begin receiving the data from the remote device.
                Receive(client);

                // Signal that the connection has been made
                // Start of connection test.
                SendGetMessage();
            }
            catch (Exception ex)
            {
                OnLog(MikeMessageType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Start to receive asynchronus with call back
        /// </summary>
        /// <param name="client">The communicator socket</param>
        private void Receive(Socket client)
        {
            try
            {
                // Create the state object.
                StateObject state = new StateObject();
                state.workSocket = client;

                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                OnLog(MikeMessageType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Callback for receiving from the connected device
        /// </summary>
        /// <param name="ar">The IAsyncResult from the socket</param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                String content = String.Empty;

                Socket client = state.workSocket;
                if(client.Connected)
                {
                    // Read data from the remote device.
                    int bytesRead = client.EndReceive(ar);
                    if (bytesRead > 0)
                    {
                        // There  might be more data, so store the data received so far.
                        state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));

                        // Get the rest of the data into a new state object, so the next chunk is
                        // not added to the text this one is still reading.
                        Receive(client);

                        string[] resultString = null;
                        int micNbr = 0;
                        // Ignores one-byte reads such as a bare terminator.
                        if (state.sb.Length > 1)
                        {
                            // Log the received data.
                            content = state.sb.ToString();
                            OnLog(MikeMessageType.Rx, content);
                            OnLog(MikeMessageType.RxEnd, string.Empty);
                            //If status response, check mics
                            if (content.IndexOf(_disRxMicOn) > -1)
                            {
                                resultString = content.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                                if (resultString.Length > 0)
                                {
                                    foreach (string microString in resultString)
                                    {
                                        // The line is upper-cased, so "high" matches "HIGH" too.
                                        if (microString.ToUpper().IndexOf(_disRxMicStatus) > -1)
                                        {
                                            //Collect the number of the mic
                                            Regex reg = new Regex(@"(\d+)");
                                            // Takes the first run of digits in the line as the mic
                                            // number; a line without digits throws and drops the
                                            // rest of the chunk.
                                            micNbr = int.Parse(reg.Match(microString).Groups[1].Value);
                                            //Add to list of active mics
                                            _listOfTurnedOnMics.Add(micNbr);
                                            if (MoveEvent != null)
                                            {
                                                MoveEvent(micNbr, string.Empty, false);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //If changed mic, collect mic and move view
                                if (content.IndexOf(_disRxMicStatus) > -1)
                                {
                                    // The number just before the marker, as in "LED 5 HIGH".
                                    Regex reg = new Regex(@"(\d+)\D*" + _disRxMicStatus);
                                    micNbr = int.Parse(reg.Match(content).Groups[1].Value);
                                    if (!_listOfTurnedOnMics.Contains(micNbr))
                                    {
                                        _listOfTurnedOnMics.Add(micNbr);
                                        if (MoveEvent != null)
                                        {
                                            MoveEvent(micNbr, string.Empty, false);
                                        }
                                    }
                                }
                                //remove mic from list
                                if (content.IndexOf(_disRxMicStatus2) > -1)
                                {
                                    Regex reg = new Regex(@"(\d+)\D*" + _disRxMicStatus2);
                                    micNbr = int.Parse(reg.Match(content).Groups[1].Value);
                                    if (_listOfTurnedOnMics.Contains(micNbr))
                                    {
                                        _listOfTurnedOnMics.Remove(micNbr);
                                        //collect the active mic with the highest number or if none mics on return base state/wideshot
                                        if (_listOfTurnedOnMics.Count == 0)
                                        {
                                            if (_wideshotOn && WideshotMoveEvent != null)
                                            {
                                                WideshotMoveEvent(_wideshotPreset, string.Empty, false);
                                            }
                                        }
                                        else
                                        {
                                            if (MoveEvent != null)
                                            {
                                                // With mics still on, the camera goes to the
                                                // highest-numbered one, not the one switched on most
                                                // recently.
                                                micNbr = _listOfTurnedOnMics.Max();
                                                MoveEvent(micNbr, string.Empty, false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        OnLog(MikeMessageType.Error, "Socket not receiveing");
                    }

                }
                else
                {
                    OnLog(MikeMessageType.Error, "Not connected");
                }

                content = string.Empty;
                receiveDone.Set();

                // Each chunk is parsed on its own; a message split across two reads is not joined
                // back together.
                state.sb.Clear();

            }
            catch (Exception ex)
            {
                OnLog(MikeMessageType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Private method to handle the Log event
        /// </summary>
        /// <param name="message">The message of the LogEvent</param>
        /// <param name="type">The MikeMessageType of the LogEvent</param>
        protected void OnLog(MikeMessageType type, string message)
        {
            if (LogEvent != null)
            {
                LogEvent(message, type);
            }
        }
        #region TestOfConnection

        /// <summary>
        /// Method used to check if the TCP connection is alive, returns true if a new connection has been established false if it not need to try to connect
        /// </summary>
        public bool ReconnectIfDisconnected()
        {
            OnLog(MikeMessageType.Error, "ReconnectIfDisconnected ");

            // Returns false without reconnecting once Close has run or before the first connect
            // has finished.
            if (_connected == false || _client == null)
                return false;

            bool disconnected = false;
            try
            {
                bool poll1 = _client.Connected;
                bool poll2 = _client.Poll(1000, SelectMode.SelectRead);
                bool poll3 = _client.Available == 0;
                // A socket that polls readable with nothing available is one the remote end has
                // closed.
                disconnected = !_client.Connected || (_client.Poll(1, SelectMode.SelectRead) && _client.Available == 0);

                //Testar reply
                if (!disconnected && _client.Connected)
                {
                    try
                    {
                        // An ICMP ping is used as a second check; a failure or a ping exception
                        // counts as disconnected.
                        Ping pingSender = new Ping();

                        // Send the request
                        PingReply reply = pingSender.Send(_ipAddress);

                        // Check if it timed out
                        if (reply.Status != IPStatus.Success)
                        {
                            disconnected = true;
                        }
                    }
                    catch (PingException)
                    {
                        disconnected = true; // just to be sure
                    }
                    // Can block for up to 5 s; a readable socket with no data here also means the
                    // peer has closed.
                    if ( _client.Poll(5000, SelectMode.SelectRead) &&  _client.Available  == 0)
                    {
                        disconnected = true; // nothing comming
                    }
                }
            }
            catch (SocketException)
            {
                // We are not connected;
                disconnected = true;
            }

            if (disconnected)
            {
                OnLog(MikeMessageType.Error, "Disconnected from server");
                try
                {
                    // Close errors are ignored, since the socket may already be broken.
                    _client.Shutdown(SocketShutdown.Both);
                    _client.Close();
                }
                catch (Exception) { }

                try
                {
                    Connect();
                    // True means only that a new connect was started; the connection itself
                    // finishes later in ConnectCallback.
                    return true;
                }
                catch (Exception) { }
            }
            return false;
        }

        #endregion

        #region StateObject

        // State object for receiving data from remote device.
        private class StateObject
        {
            // Client socket.
            public Socket workSocket = null;
            // Size of receive buffer.
            public const int BufferSize = 256;
            // Receive buffer.
            public byte[] buffer = new byte[BufferSize];
            // Received data string.
            public StringBuilder sb = new StringBuilder();
        }

        #endregion
        #endregion

    }
}
