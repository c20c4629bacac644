using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Elrofen.Tests
{
    /// <summary>
    /// A VISCA camera at address 1: acknowledges and completes commands (90 4y FF, 90 5y FF),
    /// answers inquiries (90 50 ... FF) from its state, and keeps the zoom, focus, pan and tilt
    /// that direct commands set.
    /// </summary>
    class FakeVisca
    {
        public readonly List<string> Received = new List<string>();
        public int Zoom, Focus = 0x1000, Pan, Tilt, Shutter = 5, Iris = 4, Gain = 2;
        public byte FocusMode = 2, AEMode = 0, Gamma = 0;
        /// <summary>Inquiries are not answered while set.</summary>
        public bool Silent;
        /// <summary>How many commands to refuse with "buffer full" (90 60 03 FF).</summary>
        public int RefuseCommands;
        /// <summary>How many commands to answer with a syntax error (90 60 02 FF).</summary>
        public int FailCommands;

        public bool Saw(string hex)
        {
            lock (Received) return Received.Contains(hex);
        }

        public bool WaitFor(string hex, int ms = 3000)
        {
            for (int t = 0; t < ms && !Saw(hex); t += 20) Thread.Sleep(20);
            return Saw(hex);
        }

        static byte[] Nibbles(int value, int count)
        {
            return Enumerable.Range(0, count).Select(i => (byte)((value >> (4 * (count - 1 - i))) & 0x0F)).ToArray();
        }

        static int FromNibbles(byte[] m, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 4) | m[at + i];
            return v;
        }

        /// <summary>
        /// The replies to one VISCA message, each a whole message.
        /// </summary>
        public List<byte[]> Answer(byte[] m)
        {
            lock (Received) Received.Add(BitConverter.ToString(m).Replace("-", " "));
            var replies = new List<byte[]>();
            if (m[0] == 0x88 && m[1] == 0x30)
            {
                replies.Add(new byte[] { 0x88, 0x30, 0x02, 0xFF });
                return replies;
            }
            if (m[1] == 0x09)
            {
                if (Silent) return replies;
                byte[] data;
                switch (m[2] << 8 | m[3])
                {
                    case 0x0400: data = new byte[] { 0x02 }; break;
                    case 0x0447: data = Nibbles(Zoom, 4); break;
                    case 0x0448: data = Nibbles(Focus, 4); break;
                    case 0x0438: data = new[] { FocusMode }; break;
                    case 0x0439: data = new[] { AEMode }; break;
                    case 0x044A: data = Nibbles(Shutter, 4); break;
                    case 0x044B: data = Nibbles(Iris, 4); break;
                    case 0x044C: data = Nibbles(Gain, 4); break;
                    case 0x045B: data = new[] { Gamma }; break;
                    case 0x0612: data = Nibbles(Pan, 4).Concat(Nibbles(Tilt, 4)).ToArray(); break;
                    default: data = new byte[] { 0x00 }; break;
                }
                replies.Add(new byte[] { 0x90, 0x50 }.Concat(data).Concat(new byte[] { 0xFF }).ToArray());
                return replies;
            }
            if (RefuseCommands > 0)
            {
                RefuseCommands--;
                replies.Add(new byte[] { 0x90, 0x60, 0x03, 0xFF });
                return replies;
            }
            if (FailCommands > 0)
            {
                FailCommands--;
                replies.Add(new byte[] { 0x90, 0x60, 0x02, 0xFF });
                return replies;
            }
            switch (m[2] << 8 | m[3])
            {
                case 0x0447: Zoom = FromNibbles(m, 4, 4); break;
                case 0x0448: Focus = FromNibbles(m, 4, 4); break;
                case 0x0438: FocusMode = m[4]; break;
                case 0x0439: AEMode = m[4]; break;
                case 0x044A: Shutter = FromNibbles(m, 4, 4); break;
                case 0x045B: Gamma = m[4]; break;
                case 0x0602: Pan = FromNibbles(m, 6, 4); Tilt = FromNibbles(m, 10, 4); break;
            }
            replies.Add(new byte[] { 0x90, 0x41, 0xFF });
            replies.Add(new byte[] { 0x90, 0x51, 0xFF });
            return replies;
        }
    }

    /// <summary>
    /// VISCA over IP on UDP 127.0.0.1:52381, the port the driver always sends to. Replies carry the
    /// request's sequence number; a control command (02 00) is answered 02 01 ... 01.
    /// </summary>
    class FakeUdpVisca : FakeVisca, IDisposable
    {
        readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 52381));
        readonly Thread thread;

        public FakeUdpVisca()
        {
            thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] packet = udp.Receive(ref from);
                        byte[] header = packet.Take(8).ToArray();
                        if (header[0] == 0x02)
                        {
                            header[1] = 0x01; header[3] = 1;
                            udp.Send(header.Concat(new byte[] { 0x01 }).ToArray(), 9, from);
                            continue;
                        }
                        byte[] message = packet.Skip(8).ToArray();
                        // Only a well-formed header is answered: 01 00 command or 01 10 inquiry, and
                        // the payload length.
                        if (header[0] != 0x01 || header[1] != (message[1] == 0x09 ? 0x10 : 0x00) || header[2] * 256 + header[3] != message.Length) continue;
                        foreach (byte[] reply in Answer(message))
                        {
                            header[0] = 0x01; header[1] = 0x11; header[3] = (byte)reply.Length;
                            udp.Send(header.Concat(reply).ToArray(), reply.Length + 8, from);
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            thread.Start();
        }

        public void Dispose() { udp.Close(); }
    }

    /// <summary>
    /// VISCA over TCP on 127.0.0.1 at the port the driver uses (5678, or 1259 for CM70/CM93).
    /// Messages end with FF; each reply is written on its own.
    /// </summary>
    class FakeTcpVisca : FakeVisca, IDisposable
    {
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        /// <summary>How many connections the driver has made.</summary>
        public int Connections;

        public FakeTcpVisca(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        client.NoDelay = true;
                        lock (clients) { clients.Add(client); Connections++; }
                        new Thread(() => Serve(client.GetStream())) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        void Serve(NetworkStream stream)
        {
            var message = new List<byte>();
            try
            {
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    message.Add((byte)b);
                    if (b != 0xFF) continue;
                    foreach (byte[] reply in Answer(message.ToArray()))
                    {
                        stream.Write(reply, 0, reply.Length);
                        Thread.Sleep(30);
                    }
                    message.Clear();
                }
            }
            catch (Exception) { }
        }

        /// <summary>Closes the open connections (with a reset if asked); new ones are still taken.</summary>
        public void Drop(bool reset)
        {
            lock (clients)
            {
                if (reset) clients.ForEach(c => c.LingerState = new LingerOption(true, 0));
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients) clients.ForEach(c => c.Close());
        }
    }

    /// <summary>
    /// A Panasonic AW camera: HTTP on 127.0.0.1:80 (/cgi-bin/aw_ptz?cmd=...&amp;res=1), and
    /// notifications sent to the listener port that the driver gives in its status inquiry. Each
    /// command is confirmed by a notification naming it, in the format the driver matches.
    /// </summary>
    class FakeAwCamera : IDisposable
    {
        public readonly List<string> Commands = new List<string>();
        public int Pan = 0x8000, Tilt = 0x8000, Zoom = 0x555;
        readonly TcpListener http = new TcpListener(IPAddress.Loopback, 80);
        int notifyPort;

        public FakeAwCamera()
        {
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = http.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public bool WaitFor(string cmd, int ms = 3000)
        {
            for (int t = 0; t < ms; t += 20)
            {
                lock (Commands) if (Commands.Contains(cmd)) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new System.IO.StreamReader(client.GetStream());
                string line = reader.ReadLine();
                while (reader.ReadLine() != "") { }
                string[] target = line.Split(' ')[1].Split(new[] { '?' }, 2);
                string query = Uri.UnescapeDataString(target.Last());
                var args = query.Split('&').Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
                string body = "OK";
                if (args.ContainsKey("port")) notifyPort = int.Parse(args["port"]);
                if (args.ContainsKey("cmd") && target[0] == "/cgi-bin/aw_ptz")
                {
                    string cmd = args["cmd"];
                    lock (Commands) Commands.Add(cmd);
                    if (cmd == "#GZ") body = "gz" + Zoom.ToString("X3");
                    else if (cmd == "#APC") body = "aPC" + Pan.ToString("X4") + Tilt.ToString("X4");
                    else if (cmd != "Camera") { body = cmd.TrimStart('#'); Notify("HTTP/1.1 200 OK\nAccess-Control-Allow-Origin: " + body + "\nContent-Length: 0\nContent-Type: text/plain\r\n"); }
                }
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                client.GetStream().Write(reply, 0, reply.Length);
            }
        }

        /// <summary>
        /// A state notification such as "OSE:02" + pan + tilt, in the layout that the driver's
        /// pattern reads: the text follows the carriage return after Content-Length. A text given
        /// as meanwhile is sent on a second connection while this one is open. True when the
        /// driver closes each connection within a second.
        /// </summary>
        public bool NotifyState(string text, string meanwhile = null)
        {
            return Notify("HTTP/1.1 200 OK\r\rContent-Type: text/plain\rContent-Length: " + text.Length + "\r" + text,
                meanwhile == null ? (Func<bool>)null : () => NotifyState(meanwhile));
        }

        bool Notify(string message, Func<bool> meanwhile = null)
        {
            if (notifyPort == 0) return false;
            try
            {
                using (var c = new TcpClient())
                {
                    c.Connect(IPAddress.Loopback, notifyPort);
                    bool others = meanwhile == null || meanwhile();
                    byte[] bytes = Encoding.ASCII.GetBytes(message);
                    c.GetStream().Write(bytes, 0, bytes.Length);
                    c.ReceiveTimeout = 1000;
                    return c.GetStream().Read(new byte[1], 0, 1) == 0 && others;
                }
            }
            catch (Exception) { return false; }
        }

        public void Dispose() { http.Stop(); }
    }
}
