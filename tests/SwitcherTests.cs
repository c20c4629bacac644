using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Elrofen.Cameras;
using Elrofen.Cameras.Serial.Switcher;
using NUnit.Framework;

namespace Elrofen.Tests
{
    // The video switchers, alone and through CameraControl. Kramer/Tieline over serial are not
    // tested here: Mono's SerialPort sets the RTS line by an ioctl that a pseudo-terminal refuses
    // ("Inappropriate ioctl for device"), so no COMn can be faked on this machine.
    [TestFixture]
    public class SwitcherTests
    {
        // AvHSW10Switcher always dials port 62000; the fake switcher listens there on 127.0.0.1.
        static TcpListener AvHSW10Listener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 62000);
            listener.Start();
            return listener;
        }

        // Accepts one connection and reads the 12-byte frame sent on it.
        static string ReadAvFrame(TcpListener listener)
        {
            var accept = listener.AcceptTcpClientAsync();
            Assert.That(accept.Wait(3000), "the switcher did not connect");
            using (TcpClient client = accept.Result)
            {
                client.ReceiveTimeout = 3000;
                var buffer = new byte[12];
                int n = 0, r;
                while (n < buffer.Length && (r = client.GetStream().Read(buffer, n, buffer.Length - n)) > 0) n += r;
                return Encoding.ASCII.GetString(buffer, 0, n);
            }
        }

        static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 3000) Thread.Sleep(20);
        }

        [Test]
        public void AvHSW10SendsEachInputOnAConnectionOfItsOwn()
        {
            var listener = AvHSW10Listener();
            try
            {
                var switcher = new AvHSW10Switcher("127.0.0.1");
                Assert.That(ReadAvFrame(listener), Is.EqualTo("\x02SBUS:01:01\x03"));
                switcher.Index = 3;
                Assert.That(ReadAvFrame(listener), Is.EqualTo("\x02SBUS:01:03\x03"));
                WaitFor(() => switcher.Index == 3);
                Assert.That(switcher.Index, Is.EqualTo(3));
                Assert.That(() => switcher.Index = 11, Throws.Exception.With.Message.Contains("Valid camera indices are 1-10"));
            }
            finally { listener.Stop(); }
        }

        [Test]
        public void AvHSW10ReportsAnUnreachableSwitcher()
        {
            Assert.That(() => new AvHSW10Switcher("127.0.0.1"), Throws.Exception.With.Message.StartsWith("Unable to connect to HDMI switcher"));

            var listener = AvHSW10Listener();
            var switcher = new AvHSW10Switcher("127.0.0.1");
            ReadAvFrame(listener);
            listener.Stop();
            var errors = new List<string>();
            switcher.Log += (message, type) => { if (type == LogMessageType.RxError) lock (errors) errors.Add(message); };
            switcher.Index = 4;
            WaitFor(() => { lock (errors) return errors.Count > 0; });
            Assert.That(errors, Has.Some.StartsWith("Change input error"));
            Assert.That(switcher.Index, Is.EqualTo(1));
        }

        static string NdiName(string source)
        {
            return Dns.GetHostName().ToUpperInvariant() + " (" + source + ")";
        }

        [Test]
        public void NDIRoutesTheSourceOfTheExactName()
        {
            var log = new List<string>();
            var switcher = new NDISourceSwitcher(new[] { NdiName("Cam 1"), NdiName("Cam 2"), NdiName("Cam 3") });
            switcher.Log += (message, type) => log.Add(message);
            using (new NewTek.NDI.Sender("Cam 1"))
            using (new NewTek.NDI.Sender("cam 2"))
            {
                switcher.Open(false);
                try
                {
                    // "cam 2" is not "Cam 2": nothing is routed until that exact name is found.
                    switcher.Index = 2;
                    Assert.That(switcher.Index, Is.EqualTo(1));
                    using (new NewTek.NDI.Sender("Cam 2"))
                    {
                        Assert.That(log, Has.Some.EqualTo("New source found " + NdiName("Cam 2") + "."));
                        switcher.Index = 2;
                        Assert.That(switcher.Index, Is.EqualTo(2));
                        Assert.That(log.Last(), Is.EqualTo("Now selected: " + NdiName("Cam 2")));
                        switcher.Index = 4;
                        Assert.That(switcher.Index, Is.EqualTo(2));
                        Assert.That(log.Last(), Is.EqualTo("Unknown source"));
                    }
                }
                finally { switcher.Close(); }
            }
        }
    }
}
