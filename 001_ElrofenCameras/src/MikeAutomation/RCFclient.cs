using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Elrofen.Cameras.MikeAutomation
{
    /// <summary>
    /// TCP client for the RCF discussion system. Each line reads
    /// "see-discussion &lt;id&gt; &lt;event&gt; &lt;x&gt;": the event "pre-vote", "vote n" or
    /// "end-vote" is vote data and is only logged, a number n is the seat whose microphone is on,
    /// and "off" means no microphone is on.
    /// </summary>
    public class RCFclient : IMikeAutomation
    {
        private string _address;
        private int _port;
        private bool _saveNames;
        private Socket _socket;
        private byte[] _rxBuffer = new byte[1024];
        private string _received = string.Empty;

        public event LogHandler Log;
        public event MoveHandler Move;
        public event MoveHandler WideshotMove;

        public bool MikeAutoOn { get; set; } = true;
        public int Wideshot { get; set; }
        public bool WideshotOn { get; set; }
        public int Chairman { get; set; }

        /// <summary>
        /// Opens nothing: Connect does. saveNames is handed on with each move, as the other
        /// systems with names do.
        /// </summary>
        public RCFclient(string address, int port, bool saveNames)
        {
            _address = address;
            _port = port;
            _saveNames = saveNames;
        }

        public void Connect()
        {
            Close();
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.Connect(new IPEndPoint(Dns.GetHostAddresses(_address)[0], _port));
            _socket.BeginReceive(_rxBuffer, 0, _rxBuffer.Length, SocketFlags.None, OnReceivedData, _socket);
        }

        public void Close()
        {
            if (_socket != null && _socket.Connected)
            {
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Close();
            }
        }

        public void SendGetMessage()
        {
        }

        private void OnReceivedData(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                int count = socket.EndReceive(ar);
                if (count == 0)
                {
                    socket.Close();
                    return;
                }
                // Lines may arrive split over reads: only whole lines are handled.
                _received += Encoding.ASCII.GetString(_rxBuffer, 0, count);
                int end;
                while ((end = _received.IndexOf('\n')) >= 0)
                {
                    string line = _received.Substring(0, end).Trim();
                    _received = _received.Substring(end + 1);
                    if (line.Length > 0)
                        ProcessReceivedData(line);
                }
                socket.BeginReceive(_rxBuffer, 0, _rxBuffer.Length, SocketFlags.None, OnReceivedData, socket);
            }
            catch (Exception ex)
            {
                OnLog("RCF receive: " + ex.Message, MikeMessageType.Error);
            }
        }

        /// <summary>
        /// Handles one line from the device.
        /// </summary>
        public void ProcessReceivedData(string line)
        {
            OnLog(line, MikeMessageType.Rx);
            OnLog(string.Empty, MikeMessageType.RxEnd);
            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || parts[0] != "see-discussion")
                return;
            int seat;
            if (parts[2] == "pre-vote" || parts[2] == "vote" || parts[2] == "end-vote")
            {
                OnLog(line, MikeMessageType.VoteData);
            }
            else if (parts[2] == "off")
            {
                if (WideshotOn && WideshotMove != null)
                    WideshotMove(Wideshot, string.Empty, false);
            }
            else if (int.TryParse(parts[2], out seat))
            {
                if (Move != null)
                    Move(seat, string.Empty, _saveNames);
            }
        }

        protected void OnLog(string message, MikeMessageType type)
        {
            if (Log != null)
                Log(message, type);
        }
    }
}
