/*
 * Runs CameraControl and the camera drivers against fake cameras on the loopback address. Each
 * test checks the exact messages a fake receives, written as spaced hex bytes for VISCA or as text
 * commands for the HTTP type. Most tests open a one-camera control through Open, act on it and
 * wait for each expected message with WaitFor. They then close the control in finally, before the
 * fake is disposed. Some tests build a driver directly to reach one camera, the driver's log or
 * two cameras at once. Counts are taken under a lock on the fake's record of messages, often after
 * a short sleep so that late messages have arrived.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using Elrofen.Cameras;
using Elrofen.Cameras.Serial.Switcher;
using Elrofen.Cameras.Web.AwDriver;
using NUnit.Framework;

namespace Elrofen.Tests
{
    /// <summary>
    /// CameraControl and the camera drivers against fake cameras on 127.0.0.1. The VISCA over UDP
    /// jobs run through a Lumens type (VC-A50P): the SRG types bind UDP 52381 on all addresses
    /// themselves, so their fake camera could not share that port on this host. VISCA over serial
    /// is not run: Mono's SerialPort cannot open a pseudo-terminal (setting DTR/RTS fails with
    /// "Inappropriate ioctl for device").
    /// </summary>
    [TestFixture]
    public class CameraDriverTests
    {
        static CameraControl Open(CameraType type, int timeout = 1000)
        {
            var control = new CameraControl(1, 1, timeout, switcherType.None, type, "", false, "", false, 0, false, false, new[] { IPAddress.Loopback }, false);
            control.initCameras(false);
            return control;
        }

        [Test]
        public void AvonicTypeOpensOverTcpPowersOnAndSetsAutoModes()
        {
            // The Avonic CM60 type is expected on TCP port 5678, where the fake listens; opening
            // alone must send power on and both auto modes.
            using (var cam = new FakeTcpVisca(5678))
            {
                CameraControl control = Open(CameraType.CM60);
                try
                {
                    Assert.That(control.CamerasActive, Is.True);
                    Assert.That(control.NumberofCameras, Is.EqualTo(1));
                    Assert.That(cam.WaitFor("81 01 04 00 02 FF"), "power on");
                    Assert.That(cam.WaitFor("81 01 04 39 00 FF"), "auto exposure");
                    Assert.That(cam.WaitFor("81 01 04 38 02 FF"), "auto focus");
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void AvonicReconnectsOnceWhenTheCameraDropsTheLink()
        {
            using (var cam = new FakeTcpVisca(5678))
            {
                CameraControl control = Open(CameraType.CM60);
                try
                {
                    cam.Drop(false);
                    // Polls for up to 3 seconds in 20 ms steps until the control has opened a
                    // second connection.
                    for (int t = 0; t < 3000 && cam.Connections < 2; t += 20) Thread.Sleep(20);
                    Assert.That(cam.Connections, Is.EqualTo(2), "reconnects after the camera closes");
                    // After this drop, two stops 50 ms apart are sent; a count of 3 after the wait
                    // shows they lead to one reconnect, which is then kept.
                    cam.Drop(true);
                    Thread.Sleep(100);
                    control.moveStop();
                    Thread.Sleep(50);
                    control.moveStop();
                    Thread.Sleep(1500);
                    Assert.That(cam.Connections, Is.EqualTo(3), "the stop's reconnect is kept");
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void AvonicPowerOffOfOneCameraKeepsTheOthersListeningAndPowerOnListensAgain()
        {
            using (var cam = new FakeTcpVisca(5678))
            {
                // Both cameras point at the same fake, so camera 2's answers show that powering
                // camera 1 off leaves the link working, and camera 1 answers again after power on.
                var driver = new Elrofen.Cameras.Serial.ViscaDriver.AvonicViscaCamerasOverIP(new[] { IPAddress.Loopback, IPAddress.Loopback }, 1000, CameraType.CM60);
                driver.InitCameras();
                try
                {
                    // This is the pan value the fake reports, read back as the first entry of the
                    // position.
                    cam.Pan = 0x123;
                    driver.setPower(1, false, false);
                    Assert.That(driver.getPosition(2)[0], Is.EqualTo(0x123));
                    Assert.That(driver.getPosition(2)[0], Is.EqualTo(0x123));
                    driver.setPower(1, true, false);
                    Assert.That(driver.getPosition(1)[0], Is.EqualTo(0x123));
                }
                finally { driver.CloseCameras(); }
            }
        }

        [Test]
        public void TcpConnectionJoinsSplitLinesAndReadsOnPastABadOne()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
            // connecting.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var lines = new BlockingCollection<string>();
            // The program's TcpConnection hands each received line to the handler; throwing for
            // "bad" checks that a failing handler does not end the reading.
            var tcp = new System.Net.Sockets.TcpConnection(m => { if (m == "bad") throw new FormatException(); lines.Add(m); }, up => { });
            System.Net.Sockets.TcpClient device = null;
            try
            {
                Assert.That(tcp.TcpConnect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
                device = listener.AcceptTcpClient();
                // The first line is split across two writes, and the 100 ms pauses keep the parts
                // in separate reads, so the connection must join them before it hands on the line.
                foreach (string part in new[] { "{\"a\":", "1}\r\nbad\r\n", "ok\r\n" })
                {
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(part);
                    device.GetStream().Write(bytes, 0, bytes.Length);
                    Thread.Sleep(100);
                }
                string line;
                // TryTake waits up to 3 seconds and gives null when no line came, so a missing
                // line fails the equality instead of hanging.
                Assert.That(lines.TryTake(out line, 3000) ? line : null, Is.EqualTo("{\"a\":1}"));
                Assert.That(lines.TryTake(out line, 3000) ? line : null, Is.EqualTo("ok"));
            }
            // The program closes its end first; the device closing at the same moment is not this test's case.
            finally { tcp.Dispose(); device?.Close(); listener.Stop(); }
        }

        [Test]
        public void PanTiltMovesByDirectionAndSpeedAndStopDoesNotSendHome()
        {
            using (var cam = new FakeUdpVisca())
            {
                // The Lumens VC-A50P type talks to the UDP fake.
                CameraControl control = Open(CameraType.VC_A50P);
                try
                {
                    control.moveRelative(MoveDirection.Right, 5);
                    Assert.That(cam.WaitFor("81 01 06 01 0C 0A 02 03 FF"), "right at half speed");
                    control.moveRelative(Elrofen.Cameras.UI.Buttons.SlowUp);
                    Assert.That(cam.WaitFor("81 01 06 01 01 01 03 01 FF"), "slow up");
                    // Both ways of stopping must send the same stop message, and neither may send
                    // the home command.
                    control.moveStop();
                    control.moveRelative(MoveDirection.Stop, 0);
                    // Gives the two stops time to arrive, since the count below does not wait.
                    Thread.Sleep(200);
                    lock (cam.Received)
                    {
                        Assert.That(cam.Received.Count(m => m == "81 01 06 01 00 00 03 03 FF"), Is.EqualTo(2), "two stops");
                        Assert.That(cam.Received, Has.No.Member("81 01 06 04 FF"), "home");
                    }
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void ZoomAndFocusCommandsAndManualFocusPosition()
        {
            using (var cam = new FakeUdpVisca())
            {
                CameraControl control = Open(CameraType.VC_A50P);
                try
                {
                    control.ZoomTele();
                    control.ZoomWide(2);
                    control.ZoomStop();
                    control.FocusNear();
                    control.FocusStop();
                    control.SetManualFocus();
                    // Each expected message is waited for in turn, one for each call above and in
                    // the same order.
                    foreach (string m in new[] { "81 01 04 07 24 FF", "81 01 04 07 32 FF", "81 01 04 07 00 FF", "81 01 04 08 03 FF", "81 01 04 08 00 FF", "81 01 04 38 03 FF" })
                        Assert.That(cam.WaitFor(m), m);
                    // The setter sends the focus position, the fake keeps it, and the getter
                    // returns 0x300 as well.
                    control.Focus = 0x300;
                    Assert.That(cam.Focus, Is.EqualTo(0x300));
                    Assert.That(control.Focus, Is.EqualTo(0x300));
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void AbsoluteShotIsSetAndReadBackAndPresetsAreRecalled()
        {
            using (var cam = new FakeUdpVisca())
            {
                CameraControl control = Open(CameraType.VC_A50P);
                try
                {
                    // The three values set here come back unchanged from an inquiry to camera 1,
                    // and ChangePosition then replaces all three.
                    control.Position = new[] { 0x1234, 0x0210, 0x0800 };
                    Assert.That(control.getPositionFromCam(1), Is.EqualTo(new[] { 0x1234, 0x0210, 0x0800 }));
                    control.ChangePosition(1, 0x0100, 0x0050, 0x0400, -1, -1);
                    Assert.That(control.Position, Is.EqualTo(new[] { 0x0100, 0x0050, 0x0400 }));
                    control.ChangeToPreset(1, 3);
                    Assert.That(cam.WaitFor("81 01 04 3F 02 03 FF"), "recall preset 3");
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void ExposureAndImageSettingsAreSentAndInquiriesParsed()
        {
            using (var cam = new FakeUdpVisca())
            {
                CameraControl control = Open(CameraType.VC_A50P);
                try
                {
                    // A brightness of 10 is sent as manual iris-priority mode with iris 9 and gain
                    // 1, and reading it back gives 10 again.
                    control.Brightness = 10;
                    Assert.That(cam.WaitFor("81 01 04 39 0B FF"), "manual (iris priority)");
                    Assert.That(cam.WaitFor("81 01 04 4B 00 00 00 09 FF"), "iris 9");
                    Assert.That(cam.WaitFor("81 01 04 4C 00 00 00 01 FF"), "gain 1");
                    Assert.That(control.Brightness, Is.EqualTo(10));
                    control.ShutterSpeed = 7;
                    Assert.That(control.ShutterSpeed, Is.EqualTo(7));
                    control.setWBMode(CameraWhiteBalance.CamWBIndoor);
                    control.setGammaMode(CameraGamma.CamGammaCINEMA2);
                    Assert.That(control.getGammaMode(), Is.EqualTo(CameraGamma.CamGammaCINEMA2));
                    control.setMenuDisplayOn();
                    control.setMenuDisplayOff();
                    // White balance, gamma, menu on and menu off each send one message.
                    foreach (string m in new[] { "81 01 04 35 01 FF", "81 01 04 5B 05 FF", "81 01 06 06 02 FF", "81 01 06 06 03 FF" })
                        Assert.That(cam.WaitFor(m), m);
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void AutoTrackingIsTurnedOnAndOffOnTheLiveCamera()
        {
            using (var cam = new FakeUdpVisca())
            {
                CameraControl control = Open(CameraType.VC_A50P);
                try
                {
                    control.SetAutoTracking(true);
                    Assert.That(cam.WaitFor("81 01 7E 04 47 02 FF"), "on");
                    control.SetAutoTracking(false);
                    Assert.That(cam.WaitFor("81 01 7E 04 47 03 FF"), "off");
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void PanasonicTypeIsDrivenOverHttpWithDecimalSpeeds()
        {
            using (var cam = new FakeAwCamera())
            {
                // The Panasonic type is driven over HTTP through FakeAwCamera, and its first
                // command is power on.
                CameraControl control = Open(CameraType.AW_UEXX);
                try
                {
                    Assert.That(control.NumberofCameras, Is.EqualTo(1));
                    control.moveRelative(MoveDirection.Up, 10);
                    control.ZoomWide(4);
                    control.moveRelative(MoveDirection.Stop, 0);
                    control.ChangeToPreset(1, 5);
                    control.Position = new[] { 0x8000, 0x8000, 0x555 };
                    // Speeds are two decimal digits per axis with 50 at rest: the stop sends 5050,
                    // and up at speed 10 moves only the second pair, to 99.
                    foreach (string c in new[] { "#O1", "#D11", "#PTS5099", "#Z22", "#PTS5050", "#R05", "#APS800080001d2" })
                        Assert.That(cam.WaitFor(c), c);
                }
                finally { control.closeControl(false); }
                // Closing powers this type off even though closeControl was given false.
                Assert.That(cam.WaitFor("#O0"), "power off on close");
            }
        }

        [Test]
        public void Cm70PowersOffOverTcpAndHttp()
        {
            // A one-shot HTTP server on fixed port 49152 takes one request, keeps its first line
            // and answers 200 with an empty body. Its thread is a background thread, so a request
            // that never comes cannot keep the run alive.
            var http = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 49152);
            http.Start();
            string request = null;
            var server = new Thread(() =>
            {
                using (var client = http.AcceptTcpClient())
                {
                    request = new System.IO.StreamReader(client.GetStream()).ReadLine();
                    byte[] ok = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(ok, 0, ok.Length);
                }
            }) { IsBackground = true };
            server.Start();
            try
            {
                using (var cam = new FakeTcpVisca(1259))
                {
                    CameraControl control = Open(CameraType.CM70);
                    // The CM70 type connects over TCP on port 1259 and sets its tally when it
                    // opens.
                    Assert.That(cam.WaitFor("81 01 7E 01 0A 01 02 FF"), "tally green");
                    // With true, closing powers the camera off over HTTP; Join waits up to 3
                    // seconds for that request.
                    control.closeControl(true);
                    Assert.That(server.Join(3000), "HTTP power off");
                    Assert.That(request, Does.StartWith("GET /?cmd=PowerOff&res=1 "));
                }
            }
            finally { http.Stop(); }
        }

        [Test]
        public void PanasonicNotificationsUpdatePositionAndZoom()
        {
            using (var cam = new FakeAwCamera())
            {
                // Built directly so that camera 1 can be read as an AwCamera.
                var driver = new PanasonicCameras(new[] { IPAddress.Loopback }, 1000, CameraType.AW_UEXX);
                driver.InitCameras();
                try
                {
                    Assert.That(cam.WaitFor("#DPR"), "status check with the listener port");
                    // The two notifications set zoom 0x666 and focus 0x777, then pan 0xABCD and
                    // tilt 0x1234, as the assert below checks.
                    Assert.That(cam.NotifyState("OSE:03666777", "OSE:02ABCD1234"), "each connection closed once read");
                    var camera = (AwCamera)driver.Cam(1);
                    // Polls for up to 3 seconds until the zoom notification has been applied.
                    for (int t = 0; t < 3000 && camera.Zoom != 0x666; t += 20) Thread.Sleep(20);
                    Assert.That(new[] { camera.Xpos, camera.Ypos, camera.Zoom, camera.Focus }, Is.EqualTo(new[] { 0xABCD, 0x1234, 0x666, 0x777 }));
                    // A busy camera is not checked again after a second of silence.
                    cam.NotifyState("OSE:74:1");
                    Thread.Sleep(1100);
                    driver.MoveStop(1);
                    Assert.That(cam.WaitFor("#PTS5050"), "stop");
                    // Only the status check made at start-up may be seen.
                    lock (cam.Commands) Assert.That(cam.Commands.Count(c => c == "#DPR"), Is.EqualTo(1));
                }
                finally { driver.CloseCameras(); }
            }
        }

        [Test]
        public void CommandRefusedAsBufferFullIsSentAgain()
        {
            using (var cam = new FakeUdpVisca())
            {
                CameraControl control = Open(CameraType.VC_A50P);
                try
                {
                    // The fake refuses the next command as buffer full; counting right after
                    // ChangeToPreset returns shows the command was sent again before the call
                    // returned.
                    cam.RefuseCommands = 1;
                    control.ChangeToPreset(1, 2);
                    lock (cam.Received) Assert.That(cam.Received.Count(m => m == "81 01 04 3F 02 02 FF"), Is.EqualTo(2));
                }
                finally { control.closeControl(false); }
            }
        }

        [Test]
        public void CommandFailingAgainOnEveryRetryIsReportedAsFailed()
        {
            using (var cam = new FakeUdpVisca())
            {
                var driver = new Elrofen.Cameras.Serial.ViscaDriver.LumensViscaCamerasOverIP(new[] { IPAddress.Loopback }, 1000, CameraType.VC_A50P);
                driver.InitCameras();
                try
                {
                    int failed = 0;
                    // Counts the log lines that report a failed send.
                    driver.Log += (m, t) => { if (m.Contains("SEND FAILED")) failed++; };
                    cam.FailCommands = 3;
                    driver.setZoom(1, 0x400);
                    // The command and its two retries each end as failed.
                    Assert.That(failed, Is.EqualTo(3));
                }
                finally { driver.CloseCameras(); }
            }
        }

        [Test]
        public void InquiryToASilentCameraGivesUpAfterThreeAttempts()
        {
            using (var cam = new FakeUdpVisca())
            {
                // A timeout of 300 keeps the three attempts short, as the silent fake answers
                // nothing.
                CameraControl control = Open(CameraType.VC_A50P, 300);
                try
                {
                    cam.Silent = true;
                    // Assert.Throws passes only for exactly Exception, not for a subtype.
                    Assert.Throws<Exception>(() => control.getPositionFromCam(1));
                    // The three copies of the position inquiry are the first try and two retries.
                    lock (cam.Received) Assert.That(cam.Received.Count(m => m == "81 09 06 12 FF"), Is.EqualTo(3));
                }
                finally { control.closeControl(false); }
            }
        }
    }
}
