/*
 * Talks to a microphone system over TCP in an ASCII GET/SET text protocol and turns channel on/off
 * reports into Move events, or into a WideshotMove when no channel is live. Connect opens the
 * socket, starts a 10 s watchdog timer, arms an asynchronous read and requests network and name
 * data. Each completed read parses the text, updates the live-channel list and the channel-name
 * map, and re-arms itself. The live list is static, so all instances share it, and the channel
 * added most recently is the one followed. Sends reconnect first when the link looks down.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Timers;

namespace Elrofen.Cameras.MikeAutomation
{
    public class ShureMXCW : IMikeAutomation
    {
        #region IMikeAutomation Members
        private string address = "192.168.1.45";
        private int port = 2202;
        private Socket _socket = null;
        /// <summary>
        /// Shared by every read; each callback decodes only the first received bytes, so bytes left
        /// over from an earlier, longer read are ignored.
        /// </summary>
        private byte[] _buffer = new byte[256];
        /// <summary>
        /// Channel number to trimmed name, filled from SET … CH NAME replies; a later reply for the
        /// same channel overwrites the earlier one.
        /// </summary>
        private Dictionary<int, string> speakersNames = new Dictionary<int, string>();
        /// <summary>
        /// Set by a successful Connect and cleared by Close; the watchdog checks the link only
        /// while it is true, so after Close the link stays down.
        /// </summary>
        private bool isConnected = false;
        private bool saveNames;
        private bool no_move;
        /// <summary>
        /// Static, so shared by all instances; entries are in the order channels came on, and the
        /// last entry is the channel followed.
        /// </summary>
        private static List<int> activeChannels = new List<int>(); // now it is empty 
        public ShureMXCW(string address, int port, bool saveNames, bool no_move)
        {
            this.address = address;
            this.port = port;
            this.saveNames = saveNames;
            this.no_move = no_move;
        }

        public bool MikeAutoOn { get; set; }
        public event LogHandler Log;
        public event MoveHandler Move;
        public event MoveHandler WideshotMove;
        public int Wideshot { get; set; }
        public bool WideshotOn { get; set; }
        public int Chairman { get; set; }
        public bool VoteOn { get; set; }
        private System.Timers.Timer timer;
        #region ConnectionHandling
        /// <summary>
        /// True when the socket exists, reports itself connected, and either has nothing readable
        /// or has bytes waiting. Readable with zero bytes waiting means the peer has closed, which
        /// gives false, as does a SocketException.
        /// </summary>
        public virtual bool IsConnected()
        {
            if (_socket == null)
            {
                return false;
            }

            try
            {
                if (!_socket.Connected)
                {
                    return false;
                }
                return !_socket.Poll(1, SelectMode.SelectRead) ||
                    _socket.Available != 0;
            }
            catch (SocketException)
            {
                return false;
            }
        }
        /// <summary>
        /// Clearing isConnected and stopping the timer keep the watchdog from reopening the link.
        /// </summary>
        public void Close()
        {
            if ((_socket != null) && _socket.Connected)
            {
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Close();
            }

            isConnected = false;
            if (timer != null)
            {
                timer.Stop();
            }
        }
        public void Connect()
        {

            try
            {
                if (IsConnected())
                {
                    _socket.Shutdown(SocketShutdown.Both);
                    System.Threading.Thread.Sleep(10);
                    _socket.Close();

                }
                // A new socket is built on every connect, because a closed Socket cannot be
                // reused.
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Only the first address that DNS returns for the host is used.
                System.Net.IPAddress ip = System.Net.Dns.GetHostAddresses(address)[0];
                System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(ip, port);
                _socket.Connect(endPoint);

                isConnected = true;

                // The previous timer is stopped before being replaced, so reconnects leave one
                // running 10 s watchdog.
                if (timer != null)
                {
                    timer.Stop();

                }

                timer = new System.Timers.Timer();
                timer.Interval = 1000 * 10;
                timer.Elapsed += timer_Elapsed;
                timer.Start();

                // The read is armed before the GET requests go out, so their replies are caught.
                SetupRecieveCallback(_socket);
                SendGetMessage("NETWORK");
                SendGetNameMessage();

            }
            catch (Exception e)
            {
                // Any failure, whether DNS, connect or send, is rethrown as a plain Exception that
                // keeps only the original message.
                throw new Exception($"Chyba při připojování: {e.Message}");
            }
        }
        /// <summary>
        /// System.Timers raises this on a thread-pool thread, so the check runs alongside the
        /// receive callbacks.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isConnected)
                ReconnectIfDisconnected();
        }
        private void SendGetNameMessage()
        {

            SendMessage("< GET NAME />");
        }
        private void SendGetMessage(string key)
        {
            SendMessage($"< GET {key} />");
        }
        private void SendMessage(string message)
        {
            // A failed reconnect is swallowed here; the Send below then raises the error that is
            // rethrown.
            if (!IsConnected())
            {
                try
                {
                    Connect();
                }
                catch (Exception)
                {

                }
            }
            try
            {
                // Encoding.ASCII sends any non-ASCII character as '?'.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(message);
                OnLog(message, MikeMessageType.Tx);
                _socket.Send(bytes, bytes.Length, SocketFlags.None);
            }
            catch (Exception e)
            {
                throw new Exception($"Chyba při posílání: {e.Message}");
            }
        }
        /// <summary>
        /// The socket goes along as AsyncState, which lets ReceiveCallback's error path tell a read
        /// on an older socket from one on the live link. If BeginReceive throws, the watchdog check
        /// runs at once.
        /// </summary>
        private void SetupRecieveCallback(Socket sock)
        {
            try
            {
                var asyncCallback = new AsyncCallback(ReceiveCallback);
                sock.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None,
                   asyncCallback, sock);
            }
            catch (Exception e)
            {
                ReconnectIfDisconnected();
                OnLog("Chyba čtení:" + e.Message, MikeMessageType.Error);
            }
        }
        /// <summary>
        /// Each completed read re-arms the next read at the end, and so does an exception while the
        /// link stays up; a zero-byte read does not.
        /// </summary>
        private void ReceiveCallback(IAsyncResult AR)
        {
            //Check how much bytes are recieved and call EndRecieve to finalize handshake
            try
            {
                var received = _socket.EndReceive(AR);
                // A zero-byte read counts as a message end, so the followed channel or the
                // wideshot is sent again even when nothing was parsed.
                var isMessageEnd = received == 0;
                var data = string.Empty;

                if (received > 0)
                {
                    data = System.Text.Encoding.ASCII.GetString(_buffer, 0, received);

                    // Each match is one on/off report, e.g. "5 ATTR ALL ON ANLG=1" gives channel 5
                    // on; any value other than 1 counts as off.
                    var events = Regex.Matches(data, "(?<chan>\\d+) ATTR ALL ON\\s+ANLG=(?<on>\\d+)");
                    foreach (Match m in events)
                    {
                        isMessageEnd = true;
                        var chan = int.Parse(m.Groups["chan"].Value);
                        var on = (m.Groups["on"].Value == "1");
                        // Trace: with live [3], "5 on" then "3 off" leave [5]. A channel that is
                        // already live and reported on only repeats its Move, and off for a
                        // channel that is not live does nothing.
                        if (activeChannels.Contains(chan))
                        {
                            if (on)
                            {
                                BroadcastChanPreset(chan);

                            }
                            else
                                activeChannels.Remove(chan);
                        }
                        else
                        {
                            if (on)
                            {
                                activeChannels.Add(chan);
                                BroadcastChanPreset(chan);
                            }
                        }
                    }

                    // Names are parsed after the reports, so a name that arrives in the same read
                    // misses the per-report Move but reaches the final one below.
                    var speakers = Regex.Matches(data, "SET (?<chan>\\d+) CH NAME {(?<name>.*?)}");
                    foreach (Match m in speakers)
                    {
                        var chan = int.Parse(m.Groups["chan"].Value);
                        var name = m.Groups["name"].Value;
                        speakersNames[chan] = name.Trim();

                    }
                }


                // Live [3,5] followed by 5 going off becomes [3], so channel 3 is moved to. An
                // empty list moves to the wideshot only when WideshotOn is set.
                if (isMessageEnd)
                {
                    if (activeChannels.Count == 0)
                    {
                        if (WideshotOn)
                            OnWideshotMove();
                    }
                    else
                        BroadcastChanPreset(activeChannels[activeChannels.Count - 1]);

                }


                // Rx and RxEnd are logged for every read, empty ones included.
                OnLog(data, MikeMessageType.Rx);
                OnLog(string.Empty, MikeMessageType.RxEnd);
                // A zero-byte read means the peer closed the link, which the watchdog reconnects.
                if (received > 0)
                    SetupRecieveCallback(_socket);
            }
            catch (Exception ex)
            {

                OnLog("Chyba při editování: " + ex.Message, MikeMessageType.Error);
                // A fault in a reply or a Move handler does not end reading on the live link.
                if (AR.AsyncState == _socket && IsConnected())
                    SetupRecieveCallback(_socket);
            }

        }

        /// <summary>
        /// An unnamed channel sends a GET for its name but still moves at once; TryGetValue leaves
        /// name null, which OnMove turns into an empty caption.
        /// </summary>
        private void BroadcastChanPreset(int chan)
        {
            if (!speakersNames.ContainsKey(chan))
                SendGetMessage(chan.ToString());
            string name = string.Empty;
            speakersNames.TryGetValue(chan, out name);
            OnMove(chan, name);
        }
        protected void OnLog(string message, MikeMessageType type)
        {
            if (Log != null)
            {
                Log(message, type);
            }
        }
        /// <summary>
        /// With no_move every move goes to preset 1. Without saveNames the caption is blanked, and
        /// saveNames is passed on as the third argument either way.
        /// </summary>
        protected void OnMove(int preset, string caption)
        {
            if (Move != null)
            {
                if (no_move)
                    preset = 1;
                caption = (saveNames) ? caption : string.Empty;
                Move(preset, caption != null ? caption : string.Empty, saveNames);
            }
        }

        protected void OnWideshotMove()
        {
            if (WideshotMove != null)
            {
                WideshotMove(Wideshot, string.Empty, saveNames);
            }
        }
        #endregion

        /// <summary>
        /// Returns false with no check unless Connect has succeeded and Close has not run since.
        /// The link counts as down when the socket is not connected, when it polls readable with
        /// nothing waiting, when a ping to the host fails or throws, or on a SocketException.
        /// Returns true only when the reopen through Connect succeeds.
        /// </summary>
        public bool ReconnectIfDisconnected()
        {
            if (isConnected && (_socket != null))
            {
                bool isDisconnected = false;
                try
                {
                    var ourConnected = _socket.Connected;
                    // Poll timeouts are in microseconds, so this waits up to 1 ms and the later
                    // poll up to 5 ms.
                    _socket.Poll(1000, SelectMode.SelectRead);
                    var avcount = _socket.Available;
                    isDisconnected = (_socket.Connected == false) || (_socket.Poll(1, SelectMode.SelectRead) && _socket.Available == 0);
                    if (!isDisconnected)
                    {
                        // test it by ping to the server
                        if (_socket.Connected == true)
                        {
                            try
                            {
                                // Ping.Send blocks the timer thread until a reply comes or its
                                // default timeout runs out.
                                var ping = new Ping();
                                var reply = ping.Send(address);
                                if (reply.Status != IPStatus.Success)
                                    isDisconnected = true;
                            }
                            catch (PingException)
                            {
                                isDisconnected = true;
                            }

                            if (_socket.Poll(5000, SelectMode.SelectRead) && (_socket.Available == 0))
                            {
                                isDisconnected = true;
                            }
                        }

                    }
                }
                catch (SocketException)
                {
                    isDisconnected = true;
                }
                if (isDisconnected)
                {
                    OnLog("Reconnect", MikeMessageType.Error);

                    // Errors while closing a half-dead socket are ignored, so the reconnect still
                    // runs.
                    try
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                        _socket.Close();
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // A failed Connect leaves isConnected and the old timer as they were, so
                        // the next 10 s tick tries again.
                        Connect();
                        return true;
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            return false;
        }

        public void SendGetMessage()
        {
        }
        #endregion
    }
}
