using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Elrofen.Cameras.MikeAutomation;
using NUnit.Framework;

namespace Elrofen.Tests
{
    /// <summary>
    /// A microphone system on 127.0.0.1 that the automation connects to: it takes one client at a
    /// time, sends it what a test says and reads what the automation sends.
    /// </summary>
    sealed class FakeTcpDevice : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        TcpClient client;
        readonly StringBuilder received = new StringBuilder();

        public FakeTcpDevice() { listener.Start(); }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Accept()
        {
            var pending = listener.AcceptTcpClientAsync();
            Assert.IsTrue(pending.Wait(3000), "the automation did not connect");
            if (client != null) client.Close();
            client = pending.Result;
            client.ReceiveTimeout = 3000;
            received.Clear();
        }

        /// <summary>True when no client connects within the time.</summary>
        public bool Quiet(int milliseconds) { return !listener.AcceptTcpClientAsync().Wait(milliseconds); }

        public void Send(string text) { Send(Encoding.ASCII.GetBytes(text)); }

        public void Send(byte[] data) { client.GetStream().Write(data, 0, data.Length); }

        /// <summary>Reads until the text has come (throws after 3 s without data).</summary>
        public string ReadUntil(string text)
        {
            var buffer = new byte[1024];
            while (received.ToString().IndexOf(text, StringComparison.Ordinal) < 0)
            {
                int n = client.GetStream().Read(buffer, 0, buffer.Length);
                if (n == 0) break;
                received.Append(Encoding.GetEncoding("ISO-8859-1").GetString(buffer, 0, n));
            }
            return received.ToString();
        }

        public void Dispose()
        {
            if (client != null) client.Close();
            listener.Stop();
        }

        /// <summary>A port that was free a moment ago, for classes that listen themselves.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    /// <summary>
    /// Records the moves an automation raises, as "move preset caption saveCaption" or
    /// "wide preset", and its vote data logs as "vote text".
    /// </summary>
    sealed class MoveRecorder
    {
        readonly BlockingCollection<string> events = new BlockingCollection<string>();

        public MoveRecorder(IMikeAutomation automation = null)
        {
            if (automation == null) return;
            automation.Move += OnMove;
            automation.WideshotMove += OnWideshot;
            automation.Log += OnLog;
        }

        public void OnMove(int preset, string caption, bool saveCaption) { events.Add("move " + preset + " " + caption + " " + saveCaption); }

        public void OnWideshot(int preset, string caption, bool saveCaption) { events.Add("wide " + preset); }

        public void OnLog(string message, MikeMessageType type)
        {
            if (type == MikeMessageType.VoteData) events.Add("vote " + message);
        }

        /// <summary>Waits for the event, skipping others, and fails if it does not come in time.</summary>
        public void WaitFor(string expected, int milliseconds = 3000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            string seen = string.Empty;
            string next;
            while (events.TryTake(out next, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (next == expected) return;
                seen += next + "; ";
            }
            Assert.Fail("expected '" + expected + "', saw: " + seen);
        }

        /// <summary>The next event within the time, or "none".</summary>
        public string Next(int milliseconds)
        {
            string next;
            return events.TryTake(out next, milliseconds) ? next : "none";
        }
    }
}
