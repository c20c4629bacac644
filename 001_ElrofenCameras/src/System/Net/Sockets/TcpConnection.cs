/*
 * Wraps a TCP socket that carries CRLF-ended text lines in both directions. The constructor starts
 * a background send loop that drains a queue of commands filled by TCPSendCommand, so TcpConnect
 * must succeed before commands are accepted. TcpConnect opens the socket and starts a chain of
 * asynchronous reads; each read is split into complete lines for the receive callback, with any
 * unfinished fragment carried to the next read. The connect callback reports true after a
 * successful connect and false when the peer closes or the current socket's read fails.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Sockets
{
    sealed class TcpConnection : IDisposable
    {
        private bool _outputting = false;
        private Socket _client;
        /// <summary>
        /// Shared by every read; only one read is pending at a time because the callback starts the
        /// next read only after it has finished with this buffer.
        /// </summary>
        private readonly byte[] _buffer = new byte[4096];
        /// <summary>
        /// Text after the last CRLF of the latest read, waiting for the rest of its line.
        /// </summary>
        private string _rxTail = string.Empty;
        private Encoding enc =Encoding.GetEncoding("utf-8");
        Action<string> _receiveAction;
        Action<bool> _connectAction;
        ManualResetEvent _resetEvent = new ManualResetEvent(false);
        /// <summary>
        /// Filled by TCPSendCommand and drained one entry per pass by SendThreadAsync.
        /// </summary>
        ConcurrentQueue<string> _tcpCommands = new ConcurrentQueue<string>();
        Task _comTask;
        CancellationTokenSource _tcpTaskCancel = new CancellationTokenSource();
        public TcpConnection(Action<string> receiveAction,Action<bool> connectAction)
        {
            _receiveAction = receiveAction;
            _connectAction = connectAction;
            // The loop runs from construction until Dispose cancels the token; it only calls Send
            // once a command is queued, and commands are only queued while connected.
            _comTask = SendThreadAsync(_tcpTaskCancel.Token);
        }

        /// <summary>
        /// This flag only turns console logging on or off; it is set through
        /// PanicMode.
        /// </summary>
        public bool TcpIsOutputting()
		{
            return _outputting;
		}

        public void PanicMode(bool mode)
		{
            _outputting = mode;
        }

        /// <summary>
        /// Any failure returns false without calling the connect callback; only the first address
        /// the host resolves to is tried, and Connect blocks until it succeeds or fails.
        /// </summary>
        public bool TcpConnect(string ipaddress,int port)
		{
            try
            {
                if (IsConnected)
                {
                    _client.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(10);
                    _client.Close();                    
                }
                _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Cleared so a fragment left by an earlier connection is not put in front of the
                // new socket's first line.
                _rxTail = string.Empty;
                var ep = new IPEndPoint(Dns.GetHostAddresses(ipaddress)[0], port);
                _client.Connect(ep);

                BeginReceive(_client);
                _connectAction(true);
                return true;
            }
            catch (Exception e)
            {}
            return false;
        }

        /// <summary>
        /// Disconnect(true) keeps the socket object reusable; the connect callback is not called
        /// here.
        /// </summary>
        public void TcpDisconnect()
		{
            if (_client != null)
            {
                if (IsConnected)
                {
                    _client.Disconnect(true);
                }                
            }
        }

        /// <summary>
        /// Tests only Connected, not the readability poll that IsConnected does, so a link whose
        /// peer has already closed is still shut down and closed.
        /// </summary>
        public void ShutdownClient()
		{
            if (_client != null)
            {
                if (_client.Connected)
                {
                    _client.Shutdown(SocketShutdown.Both);
                    _client.Close();
                }                
            }
		}

        /// <summary>
        /// A command given while not connected is dropped without notice.
        /// </summary>
        public void TCPSendCommand(string cmd)
		{
            if (IsConnected)
            {  
                _tcpCommands.Enqueue(cmd + "\r\n");
                _resetEvent.Set();                
            }
        }

        /// <summary>
        /// Ends the send loop and closes the socket; the object is not used again.
        /// </summary>
        public void Dispose()
        {
            _tcpTaskCancel.Cancel();
            ShutdownClient();
        }

        public void FlushDelay()
		{

		}

        /// <summary>
        /// Each pass sends at most one command, then waits 25 ms, or waits 100 ms when the queue is
        /// empty, which caps sending at about 40 commands a second. On cancel, Task.Delay throws,
        /// the catch logs it, and the loop test then ends the loop.
        /// </summary>
        private async Task SendThreadAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try                
                {
                    if(_tcpCommands.TryDequeue(out string comStr))
                    {
                        if (TcpIsOutputting())
                        {
                            Console.WriteLine("Com_write:"+comStr);
                        }

                        var data = enc.GetBytes(comStr);
                        // Uses whatever socket _client holds at send time, so after a reconnect
                        // queued commands go to the new link.
                        _client.Send(data, data.Length, SocketFlags.None);

                        await Task.Delay(25, token);
                    }
                    else
                    {
                        await Task.Delay(100, token);
                    }  
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception caught on tx: " +e.Message);
                }                
            }
        }

        private bool IsConnected
        {           
            get
            {
                try
                {
                    if (_client == null)
                    {
                        return false;
                    }

                    if (_client.Connected == false)
                    {
                        return false;
                    }

                    // A socket that polls readable yet has no bytes available means the peer has
                    // closed, so the link counts as down.
                    if (_client.Poll(1, SelectMode.SelectRead) && _client.Available == 0)
                    {
                        return false;
                    }

                    return true;
                    
                }
                catch (SocketException)
                {
                    return false;
                }
                
            }            
            
        }

        public void BeginReceive(Socket socket)
        {
            try
             {
                 AsyncCallback callback = BeginReceiveCallback;
                // The socket is passed as the state so a failed read can be matched against the
                // current _client.
                socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, callback, socket);
            }
            catch (Exception e)
            {
                if (TcpIsOutputting())
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private void BeginReceiveCallback(IAsyncResult ar)
        {
            try
            {
                if (_client != null && _client.Connected)
                {
                    var socket = _client;

                    // Reads through _client, not the state object, so this relies on _client still
                    // being the socket this read was started on.
                    int rxBytes = socket.EndReceive(ar);
                    if (rxBytes > 0)
                    {
                        var rxMsg = _rxTail + enc.GetString(_buffer, 0, rxBytes);

                        //Process message
                        int startingIndex = 0;
                        // Only text ending in CRLF is delivered; a trailing fragment without CRLF
                        // is kept and put in front of the next read.
                        for (int index; (index = rxMsg.IndexOf("\r\n", startingIndex)) >= 0; startingIndex = index + 2)
                        {
                            string completeMsg = rxMsg.Substring(startingIndex, index - startingIndex);
                            // A line the receiver cannot take must not end reception.
                            try
                            {
                                _receiveAction(completeMsg);
                            }
                            catch (Exception e)
                            {
                                if (TcpIsOutputting())
                                {
                                    Console.WriteLine(e.Message);
                                }
                            }
                        }
                        // For "OK\r\nV=1\r\nPA", lines end at index 2 and 7, so "OK" and "V=1" are
                        // delivered, startingIndex ends at 9 and "PA" is kept.
                        _rxTail = rxMsg.Substring(startingIndex);

                        // The next read is started only after this one is fully handled, which
                        // keeps reads from overlapping on _buffer and _rxTail.
                        BeginReceive(_client);
                    }
                    else
                    {
                        if (TcpIsOutputting())
                        {
                            Console.WriteLine("{0} TCP disconnected", socket.RemoteEndPoint);
                        }

                        // A zero-byte read means the peer closed its side of the link.
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                        _connectAction(false);
                    }
                }
            }
            catch (Exception e)
            {
                if (TcpIsOutputting())
                {
                    Console.WriteLine(e.Message);
                }

                // A failed receive ends the link as a zero-byte read does, so the owner is told.
                if (ar.AsyncState == _client)
                {
                    // A read on a socket that TcpConnect has since replaced fails once that socket
                    // is closed; the check keeps such a failure from reporting the new link as
                    // down.
                    _connectAction(false);
                }
            }
        }
    }
}
