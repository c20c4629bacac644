/*
 * Listens on a TCP port for short text commands, turns each one into a camera preset move, and
 * answers with a short acknowledgement. Connect binds the listener and starts an asynchronous
 * accept. OnClientConnect puts each accepted socket in the first free of ten slots, starts one
 * receive on it, and re-arms the accept. OnDataReceived decodes that single read, picks the
 * command by its leading tag, raises Move or WideshotMove through the On* helpers, replies through
 * SendResponse, and always closes the socket and frees its slot. Results leave the class only
 * through the Log, Move and WideshotMove subscribers, and Close tears down the listener and every
 * occupied slot.
 */
namespace Elrofen.Cameras.MikeAutomation
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    public class DISWebServiceAuto : IMikeAutomation
    {
        #region Fields

        /// <summary>
        /// Assigned only in Connect; Close checks it for null, so Close is harmless before Connect
        /// has run.
        /// </summary>
        private Socket _listener;
        /// <summary>
        /// One receive callback shared by every client; WaitForData creates it on first use, so
        /// every read ends in OnDataReceived.
        /// </summary>
        public AsyncCallback pfnWorkerCallBack;
        /// <summary>
        /// When _wideshotOn is true, a move to preset 0 is raised as WideshotMove with the preset
        /// number held in _wideshot instead of 0.
        /// </summary>
        protected bool _wideshotOn;
        protected int _wideshot;
        private LogHandler _logHandler;
        private MoveHandler _moveHandler;
        private MoveHandler _wideshotMoveHandler;
        /// <summary>
        /// Ten connection slots, where a null entry is free. OnClientConnect fills the lowest free
        /// index, and OnDataReceived's finally block or Close sets it back to null.
        /// </summary>
        private Socket[] _clientSockets = new Socket[10];
        /// <summary>
        /// The only constructor overwrites this, so the listener always uses the port the caller
        /// passes.
        /// </summary>
        private int _port = 1977;
        private bool _mikeAutoOn = true;
        /// <summary>
        /// Passed as the saveCaption flag on ordinary captioned moves; captioned $71 wideshot moves
        /// pass false instead.
        /// </summary>
        protected bool _saveNames;

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Only the port and the saving flag are set here; wideshot routing stays off, with preset
        /// 0, until WideshotOn and Wideshot are assigned.
        /// </summary>
        public DISWebServiceAuto(int port, bool saveNames)
        {
            this._port = port;
            this._saveNames = saveNames;
        }

        #endregion

        #region Public Methods

        public void OnClientConnect(IAsyncResult asyn)
        {
            try
            {
                // Finds the first null slot; if every slot is taken, index ends at 10, which the
                // check below uses to refuse the client.
                int index = 0;
                for (; index < 10; index++)
                {
                    if (this._clientSockets[index] == null)
                    {
                        // EndAccept completes the pending accept and yields the socket of the new
                        // client.
                        this._clientSockets[index] = this._listener.EndAccept(asyn);
                        break;
                    }
                }
                if (index < 10) this.WaitForData(this._clientSockets[index], index);
                else this._listener.EndAccept(asyn).Close(); // all 10 slots taken: refuse this client
                Console.WriteLine(string.Format("Client {0} connected", index));
                // Each accept yields one client, so the listener has to be re-armed here or no
                // further connections would be taken.
                this._listener.BeginAccept(new AsyncCallback(this.OnClientConnect), null);
            }
            catch (ObjectDisposedException disposedException)
            {
                // Reached when Close has closed the listener while an accept was still pending.
                this.OnLog(("OnDataReceived: Socket has been closed: " + disposedException), MikeMessageType.Error);
            }
            catch (Exception exception)
            {
                this.OnLog(("Error: " + exception), MikeMessageType.Error);
            }
        }

        protected void OnLog(string message, MikeMessageType type)
        {
            // With no subscriber the message is dropped; OnMove and OnWideshotMove below follow
            // the same rule.
            if (this._logHandler != null)
            {
                this._logHandler(message, type);
            }
        }

        protected void OnMove(int preset, string caption, bool saveCaption)
        {
            if (this._moveHandler != null)
            {
                this._moveHandler(preset, caption, saveCaption);
            }
        }

        protected void OnWideshotMove(int preset, string caption, bool saveCaption)
        {
            if (this._wideshotMoveHandler != null)
            {
                this._wideshotMoveHandler(preset, caption, saveCaption);
            }
        }

        public void WaitForData(Socket soc, int index)
        {
            try
            {
                if (this.pfnWorkerCallBack == null)
                {
                    this.pfnWorkerCallBack = new AsyncCallback(this.OnDataReceived);
                }
                // The packet carries the socket and its slot index into the callback, so
                // OnDataReceived can close and free the right slot.
                SocketPacket state = new SocketPacket();
                state.m_currentSocket = soc;
                state.index = index;
                // One receive is posted per connection and OnDataReceived posts no other, so each
                // client gets exactly one read before its socket is closed.
                soc.BeginReceive(state.dataBuffer, 0, state.dataBuffer.Length, SocketFlags.None, this.pfnWorkerCallBack, state);
            }
            catch (SocketException e)
            {
                this.OnLog(("WaitForData() - SocketException: " + e), MikeMessageType.Error);
            }
            catch (Exception e)
            {
                this.OnLog(("Error: " + e), MikeMessageType.Error);
            }
        }

        #endregion

        #region Events

        public event LogHandler Log
        {
            // Lock-free subscribe: combine against a snapshot and publish it with CompareExchange.
            // If another thread changed the field in between, the returned value differs from the
            // snapshot and the loop retries with that value.
            add
            {
                LogHandler handler2;
                LogHandler current = this._logHandler;
                do
                {
                    handler2 = current;
                    LogHandler handler3 = (LogHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<LogHandler>(ref this._logHandler, handler3, handler2);
                }
                while (current != handler2);
            }
            // Same retry loop, with Delegate.Remove in place of Combine.
            remove
            {
                LogHandler handler2;
                LogHandler current = this._logHandler;
                do
                {
                    handler2 = current;
                    LogHandler handler3 = (LogHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<LogHandler>(ref this._logHandler, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// Same lock-free add and remove pattern as Log, on the ordinary move handler.
        /// </summary>
        public event MoveHandler Move
        {
            add
            {
                MoveHandler handler2;
                MoveHandler current = this._moveHandler;
                do
                {
                    handler2 = current;
                    MoveHandler handler3 = (MoveHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this._moveHandler, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                MoveHandler handler2;
                MoveHandler current = this._moveHandler;
                do
                {
                    handler2 = current;
                    MoveHandler handler3 = (MoveHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this._moveHandler, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// Same pattern again, on the handler that receives preset-0 moves when wideshot is on.
        /// </summary>
        public event MoveHandler WideshotMove
        {
            add
            {
                MoveHandler handler2;
                MoveHandler current = this._wideshotMoveHandler;
                do
                {
                    handler2 = current;
                    MoveHandler handler3 = (MoveHandler)Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this._wideshotMoveHandler, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                MoveHandler handler2;
                MoveHandler current = this._wideshotMoveHandler;
                do
                {
                    handler2 = current;
                    MoveHandler handler3 = (MoveHandler)Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this._wideshotMoveHandler, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        #endregion

        public void OnDataReceived(IAsyncResult asyn)
        {
            // This is the SocketPacket built in WaitForData for this client.
            SocketPacket state = (SocketPacket)asyn.AsyncState;
            try
            {
                string[] parts;
                string[] presetParts;
                // A read of zero bytes yields an empty string, which matches no tag and goes
                // straight to the close in finally.
                int bytesRead = state.m_currentSocket.EndReceive(asyn);
                // UTF-8 never decodes to more chars than bytes, so bytesRead + 1 is room enough,
                // and count trims the string to what was actually decoded.
                char[] chars = new char[bytesRead + 1];
                int count = Encoding.UTF8.GetDecoder().GetChars(state.dataBuffer, 0, bytesRead, chars, 0);
                string s = new string(chars, 0, count);
                this.OnLog(s + " *", MikeMessageType.Rx);
                this.OnLog(string.Empty, MikeMessageType.RxEnd);
                Console.WriteLine(s);
                // The second '|' field carries the preset and two captions. Example: "$71|5*A*B|"
                // splits into three fields, and the second splits into "5", "A" and "B", giving
                // OnMove(5, "A" + U+000B + "B", _saveNames).
                if (s.StartsWith("$71"))
                {
                    string[] fields = s.Split(new[] { '|' });
                    // With two or fewer fields, as in "$71|5", nothing is read from the preset
                    // field; only an active wideshot is triggered, with an empty caption.
                    if (fields.Length > 2)
                    {
                        parts = fields[1].Split(new[] { '*' });
                        // Any count other than three star-separated parts raises no move, but the
                        // reply is still sent.
                        if (parts.Length == 3)
                        {
                            // A non-numeric preset throws FormatException, which is caught below;
                            // the reply is then skipped, but the socket is still closed.
                            int preset = int.Parse(parts[0]);
                            if ((preset == 0) && this._wideshotOn)
                            {
                                // The two captions are joined with a vertical tab (U+000B), and on
                                // this wideshot path they are never marked for saving.
                                this.OnWideshotMove(this._wideshot, this.UnescapeCaption(parts[1]) + '\x000b' + this.UnescapeCaption(parts[2]), false);
                            }
                            else
                            {
                                this.OnMove(preset, this.UnescapeCaption(parts[1]) + '\x000b' + this.UnescapeCaption(parts[2]), this._saveNames);
                            }
                        }
                    }
                    else if (this._wideshotOn)
                    {
                        this.OnWideshotMove(this._wideshot, string.Empty, false);
                    }
                    // SendResponse closes the socket after replying, so nothing more reaches this
                    // client.
                    this.SendResponse(state.m_currentSocket, "$c2");
                }
                // A $72 message first moves to the bare preset from field 1, then moves again with
                // captions if a third field exists. Example: "$72|6|7*A*B" gives OnMove(6, "",
                // false); field 1 has no '*', so field 2 is used and OnMove(7, "A" + U+000B + "B",
                // _saveNames) follows.
                if (s.StartsWith("$72"))
                {
                    parts = s.Split(new[] { '|' });
                    if (parts.Length > 1)
                    {
                        // The preset may carry the captions after it, as in "6*first*last".
                        int preset = int.Parse(parts[1].Split(new[] { '*' })[0]);
                        if ((preset == 0) && this._wideshotOn)
                        {
                            this.OnWideshotMove(this._wideshot, string.Empty, false);
                        }
                        else
                        {
                            this.OnMove(preset, string.Empty, false);
                        }
                    }
                    if (parts.Length > 2)
                    {
                        // Field 1 is reused when it already holds the captions, so "$72|6*A*B|"
                        // raises a move to 6 twice: first without captions, then with them.
                        presetParts = parts[parts[1].IndexOf('*') > -1 ? 1 : 2].Split(new[] { '*' });
                        if (presetParts.Length == 3)
                        {
                            int preset = int.Parse(presetParts[0]);
                            if ((preset == 0) && this._wideshotOn)
                            {
                                // Unlike $71, a captioned wideshot move here passes _saveNames.
                                this.OnWideshotMove(this._wideshot, this.UnescapeCaption(presetParts[1]) + '\x000b' + this.UnescapeCaption(presetParts[2]), this._saveNames);
                            }
                            else
                            {
                                this.OnMove(preset, this.UnescapeCaption(presetParts[1]) + '\x000b' + this.UnescapeCaption(presetParts[2]), this._saveNames);
                            }
                        }
                    }
                    this.SendResponse(state.m_currentSocket, "$c2");
                }
                // $73 only gets a "$c3" reply; no move is raised.
                if (s.StartsWith("$73"))
                {
                    this.SendResponse(state.m_currentSocket, "$c3");
                }
            }
            catch (ObjectDisposedException exception)
            {
                this.OnLog(("OnDataReceived: Socket has been closed: " + exception), MikeMessageType.Error);
            }
            catch (Exception exception)
            {
                this.OnLog(("Error: " + exception), MikeMessageType.Error);
            }
            finally
            {
                // Whatever the message, its client is closed and its slot freed.
                state.m_currentSocket.Close();
                // Freeing the slot lets OnClientConnect give it to the next client.
                this._clientSockets[state.index] = null;
            }
        }

        #region Private Methods

        private void SendResponse(Socket socket, string message)
        {
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(message);
                if (socket != null)
                {
                    // Nothing is sent to a socket that already reports itself disconnected, and a
                    // reply is logged as Tx only when it was actually sent.
                    if (socket.Connected)
                    {
                        socket.Send(bytes);
                        this.OnLog(message, MikeMessageType.Tx);
                        socket.Close();
                    }
                    socket = null;
                }
            }
            catch (Exception e)
            {
                this.OnLog(("SendResponse(): Exception: " + e), MikeMessageType.Error);
            }
        }

        private string UnescapeCaption(string caption)
        {
            // Captions carry their delimiters as numeric character references, restored only after
            // the message has been split on those characters. For example, "A&#42;B" becomes "A*B"
            // and "A&#124;B" becomes "A|B".
            return caption.Replace("&#" + 42.ToString() + ";", "*").Replace("&#" + 124.ToString() + ";", "|");
        }

        #endregion


        #region Public Properties

        public virtual bool MikeAutoOn
        {
            get
            {
                return this._mikeAutoOn;
            }
            set
            {
                this._mikeAutoOn = value;
            }
        }

        public virtual int Wideshot
        {
            get
            {
                return this._wideshot;
            }
            set
            {
                this._wideshot = value;
            }
        }

        public virtual bool WideshotOn
        {
            get
            {
                return this._wideshotOn;
            }
            set
            {
                this._wideshotOn = value;
            }
        }

        /// <summary>
        /// Always reports 1 and discards any assigned value.
        /// </summary>
        public int Chairman
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        public void SendGetMessage()
        {
        }

        #endregion

        #region Close Methods

        /// <summary>
        /// Closing the listener ends the pending accept, whose callback then logs the closed-socket
        /// error; each occupied slot is then closed and cleared.
        /// </summary>
        public virtual void Close()
        {
            try
            {
                if (this._listener != null)
                {
                    this._listener.Close();
                }
                for (int i = 0; i < 10; i++)
                {
                    if (this._clientSockets[i] != null)
                    {
                        this._clientSockets[i].Close();
                        this._clientSockets[i] = null;
                    }
                }
            }
            catch (Exception e)
            {
                this.OnLog(("Close() - Exception: " + e), MikeMessageType.Error);
            }
        }

        public virtual void Connect()
        {
            try
            {
                // IPv4 TCP listener on all local addresses. The backlog of 4 limits connections
                // still waiting to be accepted and is separate from the ten slots.
                this._listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint localEP = new IPEndPoint(IPAddress.Any, this._port);
                this._listener.Bind(localEP);
                this._listener.Listen(4);
                this._listener.BeginAccept(new AsyncCallback(this.OnClientConnect), null);
            }
            catch (Exception e)
            {
                // Failures, for example a port already in use, are only logged, so the caller gets
                // no exception.
                this.OnLog(("Start(): Exception: " + e), MikeMessageType.Error);
            }
        }

        #endregion
    }
}
