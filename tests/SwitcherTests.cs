using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
            // Start throws if port 62000 is still bound, which is why every test that opens this
            // listener stops it in finally or right after use.
            var listener = new TcpListener(IPAddress.Loopback, 62000);
            listener.Start();
            return listener;
        }

        // Accepts one connection and reads the 12-byte frame sent on it.
        static string ReadAvFrame(TcpListener listener)
        {
            // Accepting asynchronously with a three-second wait makes a switcher that never
            // connects fail the test instead of blocking it.
            var accept = listener.AcceptTcpClientAsync();
            Assert.That(accept.Wait(3000), "the switcher did not connect");
            using (TcpClient client = accept.Result)
            {
                // A stalled sender makes Read throw after three seconds rather than wait forever.
                client.ReceiveTimeout = 3000;
                var buffer = new byte[12];
                // A frame is STX, ten characters and ETX: 1 + 10 + 1 = 12 bytes, so the loop stops
                // after 12 bytes or when the sender closes the link.
                int n = 0, r;
                while (n < buffer.Length && (r = client.GetStream().Read(buffer, n, buffer.Length - n)) > 0) n += r;
                // If the link closes early the string is shorter, and the equality assertion shows
                // what did arrive.
                return Encoding.ASCII.GetString(buffer, 0, n);
            }
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms for up to three seconds and then returns without failing; the
            // caller asserts afterwards.
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 3000) Thread.Sleep(20);
        }

        // A Lumens VISCA-over-UDP camera type (its fake camera is FakeUdpVisca on 127.0.0.1), and the
        // switcher at 127.0.0.1.
        static CameraControl Control(switcherType type, CameraType camera = CameraType.VC_A50P, bool useOsprey = false, string[] ndi = null, bool switcherOn = true)
        {
            return new CameraControl(1, 1, 1000, type, camera, "", useOsprey, "127.0.0.1", true, 10, false, switcherOn, new[] { IPAddress.Loopback }, false, false, ndi);
        }

        static List<string> LogOf(CameraControl control)
        {
            var log = new List<string>();
            // The list is locked because log messages can be added from other threads while the
            // test reads it; attach this before init so early messages are kept.
            control.Log += (message, type) => { lock (log) log.Add(message); };
            return log;
        }

        [Test]
        public void AvHSW10SendsEachInputOnAConnectionOfItsOwn()
        {
            var listener = AvHSW10Listener();
            var cam = new FakeUdpVisca();
            CameraControl control = Control(switcherType.AvHSW10);
            // The fake camera must exist before initCameras so the control finds a camera to open.
            control.initCameras(false);
            try
            {
                // initSwitcher connects once and sends input 1 straight away, the first frame read
                // below.
                control.initSwitcher();
                Assert.That(ReadAvFrame(listener), Is.EqualTo("\x02SBUS:01:01\x03"));
                // Each change of input arrives on a new connection, so every ReadAvFrame accepts
                // one afresh.
                control.SelectCamera = 3;
                Assert.That(ReadAvFrame(listener), Is.EqualTo("\x02SBUS:01:03\x03"));
                // Any input above 8 that is not the S-Video one goes to switcher input 9.
                control.SelectCamera = 10;
                Assert.That(ReadAvFrame(listener), Is.EqualTo("\x02SBUS:01:09\x03"));
                // Input 10 is sent as its two digits.
                SwitcherOf(control).Index = 10;
                Assert.That(ReadAvFrame(listener), Is.EqualTo("\x02SBUS:01:10\x03"));
            }
            finally { control.closeControl(false); cam.Dispose(); listener.Stop(); }
        }

        [Test]
        public void AvHSW10ReportsAnUnreachableSwitcher()
        {
            // With nothing listening yet, the constructor itself fails; through CameraControl the
            // same failure comes out in a message naming the switcher and its address.
            Assert.That(() => new AvHSW10Switcher("127.0.0.1"), Throws.Exception.With.Message.StartsWith("Unable to connect to HDMI switcher"));
            Assert.That(() => Control(switcherType.AvHSW10).initSwitcher(), Throws.Exception.With.Message.StartsWith("Error trying to attach to the AvHSW10Switcher at 127.0.0.1"));

            var listener = AvHSW10Listener();
            var switcher = new AvHSW10Switcher("127.0.0.1");
            // The constructor sends the initial frame; it is read so that the connection is
            // finished before the listener stops.
            ReadAvFrame(listener);
            listener.Stop();
            // Out-of-range indices are refused at once by an exception, before any connection is
            // tried.
            Assert.That(() => switcher.Index = 11, Throws.Exception.With.Message.Contains("Valid camera indices are 1-10"));
            var errors = new List<string>();
            // Only RxError messages are kept, which is where a failed send is reported.
            switcher.Log += (message, type) => { if (type == LogMessageType.RxError) lock (errors) errors.Add(message); };
            // With the listener stopped this send fails, but the failure arrives only through the
            // log, so the test waits for it.
            switcher.Index = 4;
            WaitFor(() => { lock (errors) return errors.Count > 0; });
            Assert.That(errors, Has.Some.StartsWith("Change input error"));
            // A failed change leaves Index at the input last sent, here the 1 from the
            // constructor.
            Assert.That(switcher.Index, Is.EqualTo(1));
        }

        static string NdiName(string source)
        {
            // Sources are named after the machine in upper case with the source name in
            // parentheses; the test builds both the configured names and the found ones here, so
            // they match character for character.
            return Dns.GetHostName().ToUpperInvariant() + " (" + source + ")";
        }

        static ISwitcher SwitcherOf(CameraControl control)
        {
            return (ISwitcher)typeof(CameraControl).GetField("Switcher", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        [Test]
        public void NDIRoutesTheSourceOfTheExactName()
        {
            // Three names are configured, for cameras 1 to 3; camera 4 has none.
            CameraControl control = Control(switcherType.NDI, ndi: new[] { NdiName("Cam 1"), NdiName("Cam 2"), NdiName("Cam 3") });
            using (new FakeUdpVisca())
            {
                control.initCameras(false);
                control.initSwitcher();
                // The found sources are set by the test rather than discovered, so which names
                // exist is under the test's control.
                ISwitcher switcher = SwitcherOf(control);
                // The sources on the network, as the switcher's finder finds them.
                var found = ((NewTek.NDI.Finder)typeof(NDISourceSwitcher).GetField("finder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(switcher)).Sources;
                found.Add(new NewTek.NDI.Source(NdiName("Cam 1")));
                // Differs from the configured name only in case, which the switcher must not take
                // as a match.
                found.Add(new NewTek.NDI.Source(NdiName("cam 2")));
                var log = new List<string>();
                switcher.Log += (message, type) => log.Add(message);
                try
                {
                    // "cam 2" is not "Cam 2": nothing is routed until that exact name is found.
                    control.SelectCamera = 2;
                    Assert.That(switcher.Index, Is.EqualTo(1));
                    // Adding a source to the finder's list is seen by the switcher, which logs the
                    // new name.
                    found.Add(new NewTek.NDI.Source(NdiName("Cam 2")));
                    Assert.That(log, Has.Some.EqualTo("New source found " + NdiName("Cam 2") + "."));
                    control.SelectCamera = 2;
                    Assert.That(switcher.Index, Is.EqualTo(2));
                    Assert.That(log.Last(), Is.EqualTo("Now selected: " + NdiName("Cam 2")));
                    // Camera 4 has no configured name, so the input stays at 2 and the switcher
                    // logs that the source is unknown.
                    control.SelectCamera = 4;
                    Assert.That(switcher.Index, Is.EqualTo(2));
                    Assert.That(log.Last(), Is.EqualTo("Unknown source"));
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void EachATEMTypeIsBuiltAsItsTypeAndReportsTheCameraOnAir()
        {
            // No camera is opened, so closeControl is not called: the ATEM stand-in holds nothing
            // to release, and the camera driver cannot close what it never opened. One type for each
            // way initSwitcher builds the stand-in.
            foreach (switcherType type in new[] { switcherType.ATEMMini, switcherType.ATEMTvHD, switcherType.ATEMTv })
            {
                // initCameras is not called here, so a cut is only checked through the event,
                // LiveCamera and the log.
                CameraControl control = Control(type);
                var onAir = new List<int>();
                control.InputChanged += input => onAir.Add(input);
                List<string> log = LogOf(control);
                control.initSwitcher();
                Assert.That(control.SwitcherType, Is.EqualTo(type));
                control.SelectCamera = 3;
                // InputChanged must fire exactly once, with 3, for the one selection.
                Assert.That(onAir, Is.EqualTo(new[] { 3 }), type.ToString());
                // LiveCamera follows the cut, so it also reads 3.
                Assert.That(control.LiveCamera, Is.EqualTo(3));
                Assert.That(log, Has.Some.StartsWith("Tx: cut to input "), type.ToString());
            }
        }

        [Test]
        public void SelectCameraCutsTheSwitcherAndLightsTheTallyOfTheLiveCamera()
        {
            // A TCP VISCA fake for the CM70 camera type, which talks TCP instead of the UDP that
            // the other tests fake.
            using (var cam = new FakeTcpVisca(1259))
            {
                CameraControl control = Control(switcherType.ATEMMini, CameraType.CM70);
                List<string> log = LogOf(control);
                control.initCameras(false);
                control.initSwitcher();
                try
                {
                    // Input 2 is no camera of the one there is: every tally goes green, none red.
                    control.SelectCamera = 2;
                    Assert.That(log, Has.Some.EqualTo("Tx: cut to input 2"));
                    control.SelectCamera = 1;
                    Assert.That(log, Has.Some.EqualTo("Tx: cut to input 1"));
                    Assert.That(cam.WaitFor("81 01 7E 01 0A 00 02 FF"), "tally red");
                    // Exactly one tally-red command: it comes from selecting camera 1, and
                    // selecting input 2 before it sent none.
                    lock (cam.Received) Assert.That(cam.Received.Count(m => m == "81 01 7E 01 0A 00 02 FF"), Is.EqualTo(1));
                    // 8 is the S-Video source, on switcher input SVideoPos (5).
                    control.SelectCamera = 8;
                    Assert.That(log.Last(m => m.StartsWith("Tx:")), Is.EqualTo("Tx: cut to input 5"));
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void SVideoWithOspreyIsTheCaptureCardsAndLeavesTheSwitcher()
        {
            // Unlike the other tests, the fake camera is made without a using block and disposed
            // in finally, after the control has closed.
            var cam = new FakeUdpVisca();
            CameraControl control = Control(switcherType.ATEMMini, useOsprey: true);
            List<string> log = LogOf(control);
            control.initCameras(false);
            control.initSwitcher();
            try
            {
                // No DirectShow here, so no capture card is found.
                Assert.That(() => control.initOspreySvideo(), Throws.Exception.With.Message.StartsWith("Error initializing Osprey svideo capture. Failed to bulid osprey video filter graph"));
                // With Osprey in use, camera 8 becomes live through the capture card and no cut is
                // sent to the switcher.
                control.SelectCamera = 8;
                Assert.That(control.LiveCamera, Is.EqualTo(8));
                Assert.That(log, Has.None.StartsWith("Tx: cut"));
                // Any other camera still goes through the switcher as usual.
                control.SelectCamera = 2;
                Assert.That(log, Has.Some.EqualTo("Tx: cut to input 2"));
                // A card whose graph was never built has nothing to release.
                Assert.That(() => new OspreySVideo("card").CloseInterfaces(), Throws.Nothing);
            }
            finally { control.closeControl(false); cam.Dispose(); }
        }

        [Test]
        public void PreviewIsChosenAndItsCameraSteeredOnATEMTv()
        {
            using (var cam = new FakeUdpVisca())
            {
                // ATEMTv is the type used here for preview, with a preview input of its own beside
                // the live one.
                CameraControl control = Control(switcherType.ATEMTv);
                List<string> log = LogOf(control);
                control.initCameras(false);
                control.initSwitcher();
                try
                {
                    // With cameras from input 3, camera 2 is input 3 + 2 - 1 = 4, the preview
                    // input the log shows.
                    control.SelectCameraPreview = 2;
                    Assert.That(control.SelectCameraPreview, Is.EqualTo(2));
                    // The ATEMTv cameras start at switcher input 3.
                    Assert.That(log, Has.Some.EqualTo("Tx: preview input 4"));
                    // Camera 2 goes on air and camera 1, live before, is left on preview.
                    control.SelectCamera = 2;
                    Assert.That(control.SelectCameraPreview, Is.EqualTo(1));
                    // Camera 1, now on preview, is the fake camera, so the preview move and zoom
                    // reach it.
                    control.moveRelativePreview(MoveDirection.Right, 5);
                    Assert.That(cam.WaitFor("81 01 06 01 0C 0A 02 03 FF"), "preview camera moves right");
                    control.ZoomTelePreview();
                    Assert.That(cam.WaitFor("81 01 04 07 24 FF"), "preview camera zooms in");
                    // The live input 2 has no camera, so a live move goes nowhere.
                    control.moveRelative(MoveDirection.Left, 5);
                    // An absent command cannot be waited for, so the test pauses and then checks
                    // that the left move was never received.
                    Thread.Sleep(200);
                    Assert.That(cam.Saw("81 01 06 01 0C 0A 01 03 FF"), Is.False);
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void PrivacyBlacksTheATEMOrElseDarkensTheCamera()
        {
            using (var cam = new FakeUdpVisca())
            {
                CameraControl control = Control(switcherType.ATEMMini);
                List<string> log = LogOf(control);
                control.initCameras(false);
                control.initSwitcher();
                try
                {
                    // With a switcher, privacy fades the output to black and leaves the camera's
                    // exposure alone.
                    control.PrivateMode = true;
                    Assert.That(control.PrivateMode, Is.True);
                    Assert.That(log, Has.Some.EqualTo("Tx: fade to black on"));
                    Assert.That(cam.Shutter, Is.Not.EqualTo(27));
                    control.PrivateMode = false;
                    Assert.That(log.Last(m => m.StartsWith("Tx:")), Is.EqualTo("Tx: fade to black off"));
                }
                finally { control.closeControl(false); }

                // The same fake camera is reused with no switcher, which is possible only after
                // the first control has closed its link to it.
                control = Control(switcherType.None, switcherOn: false);
                control.initCameras(false);
                try
                {
                    // Without a switcher, privacy is made on the camera instead, by switching to
                    // manual exposure with the shutter at its top.
                    control.PrivateMode = true;
                    Assert.That(control.PrivateMode, Is.True);
                    Assert.That(cam.AEMode, Is.Not.EqualTo(0), "manual exposure");
                    Assert.That(cam.Shutter, Is.EqualTo(27), "shutter at its top");
                    control.PrivateMode = false;
                    Assert.That(cam.AEMode, Is.EqualTo(0), "auto exposure again");
                    // In preview mode, privacy can no longer be turned on, and the setter throws.
                    control.PreviewMode = true;
                    Assert.That(() => control.PrivateMode = true, Throws.Exception.With.Message.StartsWith("Cannot set Privacy mode"));
                }
                finally { control.closeControl(false); }
            }
        }
    }
}
