/*
 * Drives camera presets from a Biamp device's microphone reports over a raw TCP socket. Connect
 * opens the socket, arms an asynchronous receive into the shared 256-byte buffer and sends an
 * opening request. Every reply lands in OnRecievedData, which answers login prompts with the
 * password and sends the next poll after each "+OK " reply, so the exchange keeps itself going
 * once started. Replies starting with "+OK 3" carry three angle/level pairs; the loudest angle is
 * turned into a preset number and raised through Move. Send reconnects first when the socket is
 * gone, and the Log event mirrors traffic and errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Elrofen.Cameras.MikeAutomation {
    public class BiampDevio : IMikeAutomation {
        #region Fields

        private Socket socket;
        private int wideshot;
        private bool wideshotOn;
        private int chairman;
        private LogHandler logHandler;
        private MoveHandler moveHandler;
        private MoveHandler wideshotMoveHandler;
        /// <summary>
        /// Counts password answers sent since the last "+OK " reply; once it reaches 5, the next
        /// prompt closes the socket instead of answering.
        /// </summary>
        private int loginAttempts;
        /// <summary>
        /// One buffer shared by every BeginReceive and read only inside OnRecievedData before the
        /// next receive is armed; a reply longer than 256 bytes arrives over several callbacks,
        /// each handled as its own message.
        /// </summary>
        private byte[] receiveBuffer = new byte[256];
        private string address = "10.81.101.99";
        private int port = 4030;
        private string password = "<password>";
        private bool mikeAutoOn = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the connection settings; nothing is opened until Connect or the first Send.
        /// </summary>
        public BiampDevio(string address, int port, string password) {
            this.address = address;
            this.port = port;
            this.password = password;
        }

        #endregion

        #region Events

        /// <summary>
        /// Lock-free subscribe and unsubscribe: the handler is combined or removed on a snapshot
        /// and written back with CompareExchange, retrying while another thread changed the field
        /// in between, so no subscription is lost; Move and WideshotMove use the same loop.
        /// </summary>
        public event LogHandler Log {
            add {
                LogHandler handler;
                LogHandler handler2 = this.logHandler;
                do {
                    handler = handler2;
                    LogHandler handler3 = (LogHandler)Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<LogHandler>(ref this.logHandler, handler3, handler);
                } while (handler2 != handler);
            }
            remove {
                LogHandler handler;
                LogHandler handler2 = this.logHandler;
                do {
                    handler = handler2;
                    LogHandler handler3 = (LogHandler)Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<LogHandler>(ref this.logHandler, handler3, handler);
                } while (handler2 != handler);
            }
        }

        public event MoveHandler Move {
            add {
                MoveHandler handler;
                MoveHandler handler2 = this.moveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<MoveHandler>(ref this.moveHandler, handler3, handler);
                } while (handler2 != handler);
            }
            remove {
                MoveHandler handler;
                MoveHandler handler2 = this.moveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<MoveHandler>(ref this.moveHandler, handler3, handler);
                } while (handler2 != handler);
            }
        }

        public event MoveHandler WideshotMove {
            add {
                MoveHandler handler;
                MoveHandler handler2 = this.wideshotMoveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<MoveHandler>(ref this.wideshotMoveHandler, handler3, handler);
                } while (handler2 != handler);
            }
            remove {
                MoveHandler handler;
                MoveHandler handler2 = this.wideshotMoveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<MoveHandler>(ref this.wideshotMoveHandler, handler3, handler);
                } while (handler2 != handler);
            }
        }

        /// <summary>
        /// Connects on demand, then writes the whole buffer in one call. With logData false the log
        /// gets "***" instead of the hex dump, which keeps the password out of it. Both kinds of
        /// failure are rethrown as a plain Exception with the inner message in its text.
        /// </summary>
        private void Send(byte[] data, bool logData = true) {
            if (!IsConnected()) {
                try {
                    Connect();
                } catch (Exception ex) {
                    throw new Exception("Send failed because we couldn't connect " + ex.Message);
                }
            }

            try {
                OnLog(logData ? BitConverter.ToString(data) : "***", MikeMessageType.Tx);
                socket.Send(data, data.Length, SocketFlags.None);
            } catch (Exception ex) {
                throw new Exception("An Error occured with the Biamp Device\nThe error message: " + ex.Message);
            }
        }

        /// <summary>
        /// A socket that still reports Connected may have been closed by the peer: Poll with a 1
        /// microsecond wait returning readable while Available is 0 means the far end shut down, so
        /// that case counts as disconnected.
        /// </summary>
        public bool IsConnected() {
            if (socket == null) return false;
            try {
                if (!socket.Connected) return false;
                else return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            } catch (SocketException) {
                return false;
            }
        }

        /// <summary>
        /// Any live socket is shut down and closed first, so calling Connect again replaces the
        /// connection. The receive is armed before the opening request goes out, so its reply
        /// cannot be missed. Because the new socket is already connected, Send does not re-enter
        /// Connect.
        /// </summary>
        public void Connect() {
            try {
                if (IsConnected()) {
                    socket.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(10);
                    socket.Close();
                }
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Only the first address returned by DNS is tried.
                IPEndPoint remoteEP = new IPEndPoint(Dns.GetHostAddresses(address)[0], port);
                socket.Connect(remoteEP);
                SetupRecieveCallback(socket);
                string s = (char)0x1b + "c3" + 'A' + 3 + '\n';
                Send(Encoding.ASCII.GetBytes(s.ToCharArray()));
            } catch (Exception ex) {
                throw new Exception("An error occured with the Biamp Device connection.\nThe error message: " + ex.Message);
            }
        }

        /// <summary>
        /// Each of these helpers invokes its handler only when one is subscribed.
        /// </summary>
        protected void OnLog(string message, MikeMessageType type) {
            if (logHandler != null) {
                logHandler(message, type);
            }
        }

        protected void OnMove(int preset, string caption, bool saveCaption) {
            if (moveHandler != null) {
                moveHandler(preset, caption, saveCaption);
            }
        }

        protected void OnWideshotMove(int preset, string caption, bool saveCaption) {
            if (wideshotMoveHandler != null) {
                wideshotMoveHandler(preset, caption, saveCaption);
            }
        }

        /// <summary>
        /// Completion for the receive armed by SetupRecieveCallback, run on a thread-pool thread.
        /// Parse or send errors are logged and the receive is still re-armed; a zero-length read
        /// means the peer closed, so the socket is shut down without re-arming.
        /// </summary>
        public void OnRecievedData(IAsyncResult ar) {
            try {
                if (socket != null && socket.Connected) {
                    int len = socket.EndReceive(ar);
                    if (len > 0) {
                        string recievedMessage = Encoding.ASCII.GetString(receiveBuffer, 0, len);
                        OnLog(recievedMessage, MikeMessageType.Rx);
                        // An empty RxEnd entry follows each chunk to mark its end in the log.
                        OnLog(string.Empty, MikeMessageType.RxEnd);
                        try {
                            float[] angles;
                            string[] fields;
                            float[] levels;
                            int loudest;
                            // A reply beginning with ESC, 'c', '3' is taken as a login prompt and
                            // answered with the password plus a fixed suffix.
                            if (recievedMessage.StartsWith(string.Concat((char)0x1b, 'c', '3'))) {
                                // Up to 5 answers are sent; on the next prompt the socket is
                                // closed, the re-arm below then fails on the closed socket and is
                                // logged, and the exchange stops.
                                if (loginAttempts < 5) {
                                    string s = password + @"UtIQ\";
                                    Send(Encoding.ASCII.GetBytes(s.ToCharArray()), false);
                                    loginAttempts++;
                                } else {
                                    OnLog("Reached 5 login attempts without verification", MikeMessageType.Error);
                                    Console.WriteLine("Closing socket {0}", socket.RemoteEndPoint);
                                    socket.Shutdown(SocketShutdown.Both);
                                    socket.Close();
                                }
                            } else if (recievedMessage.StartsWith("+OK ")) {
                                // Any "+OK " reply counts as verified, so the attempt counter
                                // restarts at 0.
                                loginAttempts = 0;
                                if (recievedMessage.StartsWith("+OK 3")) {
                                    // Drops the first 13 characters and the last 3 and splits the
                                    // rest on commas. Fields 0, 2 and 4 are angles, fields 1, 3
                                    // and 5 are levels, all parsed with the invariant culture so
                                    // '.' is the decimal point.
                                    fields = recievedMessage.Substring(13, recievedMessage.Length - 16).Split(new char[] { ',' });
                                    angles = new float[3];
                                    levels = new float[3];
                                    angles[0] = float.Parse(fields[0], CultureInfo.InvariantCulture);
                                    angles[1] = float.Parse(fields[2], CultureInfo.InvariantCulture);
                                    angles[2] = float.Parse(fields[4], CultureInfo.InvariantCulture);
                                    levels[0] = float.Parse(fields[1], CultureInfo.InvariantCulture);
                                    levels[1] = float.Parse(fields[3], CultureInfo.InvariantCulture);
                                    levels[2] = float.Parse(fields[5], CultureInfo.InvariantCulture);
                                    // When the three levels sum to zero or less, nobody counts as
                                    // talking and no move is raised.
                                    if ((levels[0] + levels[1]) + levels[2] > 0) {
                                        // Ties go to the lowest index, because IndexOf returns the
                                        // first element equal to the maximum.
                                        loudest = Array.IndexOf(levels, levels.Max());
                                        Console.WriteLine(angles[loudest]);
                                        // Converts an angle to a preset by dividing by 45,
                                        // rounding to nearest (even on .5) and adding 1: 100 gives
                                        // 2.22, then 2, then preset 3; 0 gives preset 1; 112.5
                                        // gives 2.5, then 2, then preset 3.
                                        OnMove((int)Math.Round((double)(angles[loudest] / 45f)) + 1, string.Empty, false);
                                    }
                                    // Waits one second on the receive thread before asking again,
                                    // which limits polling to about once per second; no reply is
                                    // read during this wait because the receive is not yet
                                    // re-armed.
                                    Thread.Sleep(1000);
                                    string poll = (char)0x1b + "c" + 'D' + 4 + '\n';
                                    Send(Encoding.ASCII.GetBytes(poll.ToCharArray()));
                                } else {
                                    string poll = (char)0x1b + "c" + 'D' + 4 + '\n';
                                    Send(Encoding.ASCII.GetBytes(poll.ToCharArray()));
                                }
                            }
                        } catch (Exception ex) {
                            OnLog("Biamp Error: " + ex.Message, MikeMessageType.Error);
                        }
                        SetupRecieveCallback(socket);
                    } else {
                        Console.WriteLine("Closing socket {0}", socket.RemoteEndPoint);
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                    }
                }
            } catch (Exception ex) {
                OnLog("Biamp Error: " + ex.Message, MikeMessageType.Error);
            }
        }

        /// <summary>
        /// Arms one asynchronous receive into the shared buffer. OnRecievedData calls this again
        /// after each chunk, so one receive stays pending; a failure is logged, not thrown.
        /// </summary>
        public void SetupRecieveCallback(Socket sock) {
            try {
                AsyncCallback recieveData = OnRecievedData;
                sock.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, recieveData, sock);
            } catch (Exception ex) {
                OnLog("Setup Recieve Callback failed!: " + ex.Message, MikeMessageType.Error);
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Closes only a socket that still reports Connected. The field keeps the closed socket,
        /// and a later Send reconnects because IsConnected then returns false.
        /// </summary>
        public void Close() {
            if (socket != null && socket.Connected) {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            }
        }

        /// <summary>
        /// Does nothing for this device; polling is driven by the replies in OnRecievedData.
        /// </summary>
        public void SendGetMessage() {
        }

        public void refreshSpeakers() {
        }
        #endregion

        #region Properties
        /// <summary>
        /// These four properties only store values; nothing else in this class reads them.
        /// </summary>
        public bool MikeAutoOn {
            get {
                return mikeAutoOn;
            }
            set {
                mikeAutoOn = value;
            }
        }

        public bool WideshotOn {
            get {
                return wideshotOn;
            }
            set {
                wideshotOn = value;
            }
        }

        public int Wideshot {
            get {
                return wideshot;
            }
            set {
                wideshot = value;
            }
        }

        public int Chairman {
            get {
                return chairman;
            }
            set {
                chairman = value;
            }
        }
        #endregion
    }
}
