/*
 * Tests each microphone automation against a fake device, checking the camera moves its events
 * cause. Tests of network devices build the automation with the fake device's loopback port, call
 * Connect, and accept the link on the fake side. They then send the device's messages and wait,
 * through a MoveRecorder, for the expected Move or wide-shot record. Listener-style devices such
 * as DCerno and DISWebServiceAuto get a free port and are fed from a UDP or TCP client instead.
 * Serial protocols are fed one character at a time through their receive methods. Every test
 * closes its automation in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Elrofen.Cameras.MikeAutomation;
using NUnit.Framework;

namespace Elrofen.Tests
{
    /// <summary>
    /// Each microphone automation as a caller uses it: construct with the device's address,
    /// Connect, and see the camera move that a fake device on 127.0.0.1 causes.
    /// </summary>
    [TestFixture]
    public class MikeAutomationTests
    {
        /// <summary>
        /// Covers the move to a speaker on mic-on, the wide shot on mic-off, and an event split
        /// across two reads. The expected text reads as preset, caption and save flag, in the order
        /// of the Move handler's parameters.
        /// </summary>
        [Test]
        public void ASPartnerclientMovesToTheSpeakerThenWide()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new ASPartnerclient("127.0.0.1", device.Port) { WideshotOn = true, Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                // Connect comes before Accept, because the automation dials out to the fake
                // device; Accept then takes that incoming link.
                mic.Connect();
                device.Accept();
                try
                {
                    device.Send("<microphoneOnEvent id=\"5\"><speaker>Ann Lee</speaker></microphoneOnEvent>");
                    moves.WaitFor("move 5 Ann Lee True");
                    device.Send("<microphoneOffEvent id=\"5\" />");
                    moves.WaitFor("wide 17");
                    // An event cut off by the end of a read, inside a two-byte letter of the name, is read whole.
                    byte[] cut = Encoding.UTF8.GetBytes("<microphoneOnEvent id=\"6\"><speaker>Ren\u00e9 Roy</speaker></microphoneOnEvent>");
                    // The pause between the two halves makes it likely that they arrive in
                    // separate reads, so the automation has to join bytes across reads before
                    // decoding the name.
                    device.Send(cut.Take(39).ToArray());
                    System.Threading.Thread.Sleep(100);
                    device.Send(cut.Skip(39).ToArray());
                    moves.WaitFor("move 6 Ren\u00e9 Roy True");
                }
                finally { mic.Close(); }
            }
        }

        /// <summary>
        /// Drives the login exchange and then a level report. The automation has to write its
        /// greeting and its password line before the test sends the level data.
        /// </summary>
        [Test]
        public void BiampDevioLogsInAndMovesToTheLoudestAngle()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new BiampDevio("127.0.0.1", device.Port, "secret");
                var moves = new MoveRecorder(mic);
                mic.Connect();
                device.Accept();
                try
                {
                    // Each ReadUntil blocks until the automation has written the given text. This
                    // keeps the test's replies in step with the login order.
                    device.ReadUntil("\x1b" + "c3A3\n");
                    device.Send("\x1b" + "c3");
                    device.ReadUntil("secretUtIQ\\");
                    // 13 characters, then angle,level pairs, then 3 characters: 90 degrees is loudest.
                    device.Send("+OK 3 levels=0,1,90,5,180,2 \r\n");
                    // The expected move is preset 3, with an empty caption and the save flag
                    // false.
                    moves.WaitFor("move 3  False");
                }
                finally { mic.Close(); }
            }
        }

        [Test]
        public void DCernoMovesOnTouchscreenMicPackets()
        {
            // DCerno listens for UDP on a local port, so the test needs a free port rather than a
            // FakeTcpDevice. Both instances reuse that port, which works only because the first is
            // closed before the second connects.
            int port = FakeTcpDevice.FreePort();
            var mic = new DCerno(port, false) { WideshotOn = true, Wideshot = 17 };
            var moves = new MoveRecorder(mic);
            mic.Connect();
            try
            {
                using (var udp = new UdpClient())
                {
                    // A packet whose serial is not hex is skipped; the next one is still read.
                    byte[] bad = Encoding.ASCII.GetBytes("{\"topic\":\"touchscreen_mics\",\"serial\":\"zz\",\"status\":1}");
                    udp.Send(bad, bad.Length, "127.0.0.1", port);
                    byte[] on = Encoding.ASCII.GetBytes("{\"topic\":\"touchscreen_mics\",\"serial\":\"1A\",\"status\":1}");
                    udp.Send(on, on.Length, "127.0.0.1", port);
                    // Serial "1A" read as hex is 26, which is the preset the move goes to.
                    moves.WaitFor("move 26  False");
                    byte[] off = Encoding.ASCII.GetBytes("{\"topic\":\"touchscreen_mics\",\"serial\":\"1A\",\"status\":0}");
                    udp.Send(off, off.Length, "127.0.0.1", port);
                    moves.WaitFor("wide 17");
                }
            }
            finally { mic.Close(); }
            // With the second argument true, the other packet form is read: the capitalised Topic,
            // a numeric UID used directly as the preset (7), and Status.
            var g3 = new DCerno(port, true);
            var g3Moves = new MoveRecorder(g3);
            g3.Connect();
            try
            {
                using (var udp = new UdpClient())
                {
                    byte[] on = Encoding.ASCII.GetBytes("{\"Topic\":\"mic_status\",\"UID\":7,\"Status\":1}");
                    udp.Send(on, on.Length, "127.0.0.1", port);
                    g3Moves.WaitFor("move 7  False");
                }
            }
            finally { g3.Close(); }
        }

        [Test]
        public void MicDefinitionsFilteredByNamesLeaveTheFullListWhole()
        {
            // Definitions(true) is called first and must return only entries with SaveNames. The
            // unfiltered call after it must still contain one without SaveNames, so filtering must
            // not alter the full list.
            Assert.IsTrue(MicDefinition.Definitions(true).All(d => d.SaveNames));
            Assert.IsTrue(MicDefinition.Definitions().Any(d => !d.SaveNames));
        }

        /// <summary>
        /// The automation asks for the LED state first. Its reply begins with a header line,
        /// followed by one line per LED.
        /// </summary>
        [Test]
        public void DIS5900ReadsTheLedReplyThenTheLowLine()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new DIS5900("127.0.0.1", device.Port) { WideshotOn = true, Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                mic.Connect();
                device.Accept();
                try
                {
                    device.ReadUntil("getled");
                    device.Send("AVER-LED2" + Environment.NewLine + "LED 4 LOW" + Environment.NewLine + "LED 5 HIGH" + Environment.NewLine);
                    // LED 4 is reported low and LED 5 high, so 5 is the only mic on and gets the
                    // move.
                    moves.WaitFor("move 5  False");
                    // One chunk switches 6 on and 5 off: 6 stays the only mic on.
                    device.Send("LED 6 HIGH" + Environment.NewLine + "LED 5 LOW" + Environment.NewLine);
                    moves.WaitFor("move 6  False");
                    device.Send("LED 6 LOW" + Environment.NewLine);
                    moves.WaitFor("wide 17");
                }
                finally { mic.Close(); }
            }
        }

        /// <summary>
        /// Sends one message over a fresh TCP connection and returns the reply from a single read
        /// of at most 16 bytes. If the server closes without answering, the read returns 0 and the
        /// result is the empty string. A silent server that stays open makes the read fail after
        /// 3000 ms.
        /// </summary>
        static string AskWebService(int port, string message)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                client.ReceiveTimeout = 3000;
                byte[] bytes = Encoding.ASCII.GetBytes(message);
                client.GetStream().Write(bytes, 0, bytes.Length);
                var reply = new byte[16];
                return Encoding.ASCII.GetString(reply, 0, client.GetStream().Read(reply, 0, reply.Length));
            }
        }

        /// <summary>
        /// $71 and $72 carry a seat number and get the answer "$c2", while $73 gets "$c3". Name
        /// parts separated by '*' reach the caption joined with a vertical tab.
        /// </summary>
        [Test]
        public void DISWebServiceAutoMovesOnSeatMessages()
        {
            int port = FakeTcpDevice.FreePort();
            var mic = new DISWebServiceAuto(port, true) { WideshotOn = true, Wideshot = 17 };
            var moves = new MoveRecorder(mic);
            mic.Connect();
            try
            {
                Assert.AreEqual("$c2", AskWebService(port, "$71|5*Ann*Lee|"));
                moves.WaitFor("move 5 Ann\vLee True");
                Assert.AreEqual("$c2", AskWebService(port, "$72|0|"));
                moves.WaitFor("wide 17");
                // The caption part of $72 is the third field, taken up to the message's end.
                AskWebService(port, "$72|6|6*Bo&#42;b*Ray");
                // "&#42;" is the numeric character reference for '*', so it turns up as a literal
                // star inside the caption instead of splitting the name.
                moves.WaitFor("move 6 Bo*b\vRay True");
                // Or it follows the preset in the second field, as in $71.
                Assert.AreEqual("$c2", AskWebService(port, "$72|7*Cy*Dee|"));
                moves.WaitFor("move 7 Cy\vDee True");
                // A seat that is no number gets no answer, but the client is let go at once.
                Assert.AreEqual(string.Empty, AskWebService(port, "$72|x|"));
                // The server still answers after the unanswered seat message, which shows the
                // earlier client was released.
                Assert.AreEqual("$c3", AskWebService(port, "$73"));
            }
            finally { mic.Close(); }
        }

        /// <summary>
        /// Fills all ten client slots with idle connections, checks that an eleventh is turned
        /// away, then frees a slot and checks that service resumes.
        /// </summary>
        [Test]
        public void DISWebServiceAutoRefusesAClientWhileAllTenSlotsAreTaken()
        {
            int port = FakeTcpDevice.FreePort();
            var mic = new DISWebServiceAuto(port, false);
            var moves = new MoveRecorder(mic);
            mic.Connect();
            var idle = new List<TcpClient>();
            try
            {
                // These ten clients never send anything, so each of them keeps a slot occupied.
                for (int i = 0; i < 10; i++) idle.Add(new TcpClient("127.0.0.1", port));
                using (var eleventh = new TcpClient("127.0.0.1", port))
                {
                    eleventh.ReceiveTimeout = 3000;
                    try
                    {
                        // A refused client may show up either as an orderly close, where the read
                        // returns 0, or as a reset. The catch accepts the reset case.
                        Assert.AreEqual(0, eleventh.GetStream().Read(new byte[4], 0, 4), "the eleventh client is closed");
                    }
                    catch (IOException e)
                    {
                        Assert.AreEqual(SocketError.ConnectionReset, ((SocketException)e.InnerException).SocketErrorCode);
                    }
                }
                // The listener still accepts: once a slot is free, the next message is served.
                idle[0].GetStream().Write(Encoding.ASCII.GetBytes("$73"), 0, 3);
                idle[0].ReceiveTimeout = 3000;
                // "$73" is answered with the three bytes "$c3".
                Assert.AreEqual(3, idle[0].GetStream().Read(new byte[4], 0, 4));
                // The slot is freed just after the answer has gone out.
                System.Threading.Thread.Sleep(200);
                // This new connection succeeds only because idle[0]'s slot was freed after its
                // answer.
                Assert.AreEqual("$c2", AskWebService(port, "$72|4|"));
                moves.WaitFor("move 4  False");
            }
            finally
            {
                idle.ForEach(c => c.Close());
                mic.Close();
            }
        }

        [Test]
        public void DISBeyerListensEvenWithoutItsSerialPort()
        {
            // Mono cannot open a pseudo-terminal as a serial port, so the Beyer lines are tested
            // through Beyer below; here the COM port is missing and the listener still serves.
            int port = FakeTcpDevice.FreePort();
            // COM port 99 is not expected to exist. Connect therefore throws IOException, but by
            // then the TCP listener on the given port is already serving.
            var mic = new DISBeyer(99, 115200, port) { WideshotOn = true, Wideshot = 17 };
            var moves = new MoveRecorder(mic);
            Assert.Catch<IOException>(() => mic.Connect());
            try
            {
                Assert.AreEqual("$c2", AskWebService(port, "$72|8|"));
                moves.WaitFor("move 8  False");
            }
            finally { mic.Close(); }
        }

        /// <summary>
        /// Feeds text one character at a time, as a serial port would. The buffer returned by
        /// OnRxCharBeyer after each character is carried into the next call. The unconsumed rest is
        /// returned so a later Feed can continue it.
        /// </summary>
        static string Feed(Beyer beyer, string buffer, string text)
        {
            foreach (char c in text) buffer = beyer.OnRxCharBeyer(buffer + c);
            return buffer;
        }

        [Test]
        public void BeyerLinesMoveToTheSeatThenWide()
        {
            var beyer = new Beyer(false) { WideShotOn = true, WideShot = 17 };
            var moves = new MoveRecorder();
            beyer.Move += moves.OnMove;
            beyer.WideshotMove += moves.OnWideshot;
            // The resource texts are the keys' own words. The old protocol sends the seat low byte
            // first: (5,2,..) is seat 517.
            string rest = Feed(beyer, string.Empty, "mik_on_request(5,2,1)\r");
            // The carriage return completes the line, so nothing of it stays in the buffer.
            Assert.AreEqual(string.Empty, rest);
            moves.WaitFor("move 517  False");
            // The low byte first rule gives 5 + 2 × 256 = 517 for the off request too. With the
            // mic off, the move goes to the wide preset.
            Feed(beyer, rest, "mik_off_request(5,2,0)\r");
            moves.WaitFor("wide 17");
        }

        [Test]
        public void SennheiserADNCU1ReadsNetzAndSpeakerMessages()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new SennheiserADNCU1("127.0.0.1", device.Port) { WideshotOn = true, Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                mic.Connect();
                device.Accept();
                try
                {
                    // The test expects this message to move to preset 100000015. The same address
                    // with a different final field, in the next send, leads to the wide shot.
                    device.Send("NETZ_+0415_1");
                    moves.WaitFor("move 100000015  False");
                    device.Send("NETZ_+0415_7");
                    moves.WaitFor("wide 17");
                }
                finally { mic.Close(); }
            }
            using (var device = new FakeTcpDevice())
            {
                // With the third argument true, the speaker element form is read instead, and its
                // id is used as the preset.
                var mic = new SennheiserADNCU1("127.0.0.1", device.Port, true);
                var moves = new MoveRecorder(mic);
                mic.Connect();
                device.Accept();
                try
                {
                    device.Send("<speaker id=\"12\" state=\"1\" />");
                    moves.WaitFor("move 12  False");
                }
                finally { mic.Close(); }
            }
        }

        [Test]
        public void ShureMXA910SwitchesAfterTheWaitTime()
        {
            using (var device = new FakeTcpDevice())
            {
                // No WideshotOn is set here, yet the wide preset still follows the mute. The waits
                // are raised to 4000 ms because a channel only wins after the time stamps show it
                // held for the wait time.
                var mic = new ShureMXA910("127.0.0.1", device.Port, 1) { Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                mic.Connect();
                device.Accept();
                try
                {
                    // Whole-second time stamps: a channel wins within two seconds.
                    device.Send("< REP DEVICE 3 FADER UNM >");
                    moves.WaitFor("move 3  False", 4000);
                    device.Send("< REP DEVICE 3 FADER MUT >");
                    moves.WaitFor("wide 17", 4000);
                }
                finally { mic.Close(); }
            }
        }

        /// <summary>
        /// The automation holds two links, one to the base device and one to the lapel receiver. A
        /// rise in the lapel meter is expected to produce the move to preset 9.
        /// </summary>
        [Test]
        public void ShureMXA910WithLapelMovesToTheLapelWhenItsMeterRises()
        {
            using (var device = new FakeTcpDevice())
            using (var lapel = new FakeTcpDevice())
            {
                var mic = new ShureMXA910WithLapel("127.0.0.1", device.Port, "127.0.0.1", lapel.Port);
                var moves = new MoveRecorder(mic);
                mic.Connect();
                // The lapel link is accepted before the base link.
                lapel.Accept();
                device.Accept();
                try
                {
                    mic.SetLayout(1, 4);
                    // After SetLayout the lapel side is accepted again, so the test expects a new
                    // lapel connection. That new link is the one that asks for meter readings.
                    lapel.Accept();
                    lapel.ReadUntil("< GET 100 METER 3 31 >");
                    device.ReadUntil("< set FADERVALUE REP fader 1 FADER UNM >");
                    // Four meter reports at level 60 arrive in one chunk.
                    lapel.Send(string.Concat(Enumerable.Repeat("< REP METER 1 60 >", 4)));
                    moves.WaitFor("move 9  False");
                }
                finally { mic.Close(); }
            }
        }

        [Test]
        public void ShureMXA910WithLapelClosesTheOldLapelLinkWhileTheBaseIsDown()
        {
            using (var lapel = new FakeTcpDevice())
            {
                // Nothing listens on the base port, so every Connect fails. The lapel link,
                // however, can still be opened before the failure.
                var mic = new ShureMXA910WithLapel("127.0.0.1", FakeTcpDevice.FreePort(), "127.0.0.1", lapel.Port);
                try
                {
                    Assert.Throws<Exception>(mic.Connect);
                    lapel.Accept();
                    // The second attempt must close the lapel link accepted after the first one,
                    // instead of leaving it open beside a new one.
                    Assert.Throws<Exception>(mic.Connect);
                    // The first lapel link ends (read returns 0) instead of timing out open.
                    Assert.DoesNotThrow(() => lapel.ReadUntil("never sent"));
                }
                finally { mic.Close(); }
            }
        }

        [Test]
        public void ShureMXCWMovesToTheNamedChannelThenWide()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new ShureMXCW("127.0.0.1", device.Port, true, false) { WideshotOn = true, Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                // A Move handler that throws does not end reading: the wide shot still comes.
                mic.Move += (preset, caption, saveCaption) => { if (caption == "Ann Lee") throw new InvalidOperationException("camera busy"); };
                // The automation sends a network query after connecting, which the test waits for
                // before sending the channel name and state.
                mic.Connect();
                device.Accept();
                try
                {
                    device.ReadUntil("< GET NETWORK />");
                    device.Send("< SET 5 CH NAME {Ann Lee} >");
                    device.Send("< REP 5 ATTR ALL ON ANLG=1 >");
                    moves.WaitFor("move 5 Ann Lee True");
                    device.Send("< REP 5 ATTR ALL ON ANLG=0 >");
                    moves.WaitFor("wide 17");
                    // The controller drops the link: one decision, then no read loop on it.
                    device.Dispose();
                    moves.WaitFor("wide 17");
                    // After the link drops, no further record may arrive within 300 ms. A second
                    // wide shot or a retry would appear here.
                    Assert.AreEqual("none", moves.Next(300));
                }
                finally { mic.Close(); }
            }
        }

        /// <summary>
        /// Builds a frame of the given total length. The ten-byte header holds the length at index
        /// 2 and the seat at index 8, and the name in UTF-16 follows from offset 10, with the rest
        /// left zero.
        /// </summary>
        static byte[] TaidenFrame(int seat, string name, int length)
        {
            var frame = new byte[length];
            new byte[] { 0x64, 0x74, (byte)length, 0, 0, 0, 0x85, 0, (byte)seat, 0 }.CopyTo(frame, 0);
            Encoding.Unicode.GetBytes(name).CopyTo(frame, 10);
            return frame;
        }

        [Test]
        public void TaidenDCSSocketMovesOnSeatFramesThenWide()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new TaidenDCSSocket("127.0.0.1", device.Port, true) { WideshotOn = true, Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                // A Move handler that throws does not end reading: the wide frame still comes.
                mic.Move += (preset, caption, saveCaption) => { if (caption == "Ann") throw new InvalidOperationException("camera busy"); };
                mic.Connect();
                device.Accept();
                try
                {
                    // The automation writes this eight-byte request after connecting; the test
                    // waits for it before sending seat frames.
                    device.ReadUntil("\x64\x74\x08\0\0\0\x80\0");
                    // 86 bytes: the name field is shorter than 80 bytes.
                    device.Send(TaidenFrame(5, "Ann", 86));
                    moves.WaitFor("move 5 Ann True");
                    // Seat 0 with an empty name leads to the wide shot.
                    device.Send(TaidenFrame(0, string.Empty, 90));
                    moves.WaitFor("wide 17");
                }
                finally { mic.Close(); }
                // The fake device must see no new connection within 2500 ms after Close.
                Assert.IsTrue(device.Quiet(2500), "after Close its 2 s timer does not reconnect");
            }
        }

        /// <summary>
        /// Test subclass that simulates serial reception. It appends each character to RxBuffer and
        /// then calls the receive handler, just as one incoming character would.
        /// </summary>
        sealed class QuintaFeed : QuintaRS232
        {
            public void Receive(string text)
            {
                foreach (char c in text)
                {
                    RxBuffer += c;
                    onRxCharQuinta();
                }
            }
        }

        [Test]
        public void QuintaRS232ReadsFramesBetweenCarets()
        {
            var mic = new QuintaFeed { WideshotOn = true, Wideshot = 17 };
            var moves = new MoveRecorder(mic);
            // The '^' starts a frame that is not yet closed, so nothing may move yet; Next(0)
            // checks without waiting.
            mic.Receive("xx^4a");
            Assert.AreEqual("none", moves.Next(0), "half a frame moves nothing");
            mic.Receive("Eb^");
            // The closing '^' completes frame "4aEb". Hex 4a is 74, so the move goes to preset 74.
            moves.WaitFor("move 74  False");
            mic.Receive("^0b1*#^");
            // Frame "0b1*#" switches on 0b, which is hex 11.
            moves.WaitFor("move 11  False");
            mic.Receive("^0b0*#^");
            // Switching 11 off returns the camera to 74, which is still on.
            moves.WaitFor("move 74  False");
            mic.Receive("^4aDb^");
            // Frame "4aDb" turns 74 off. With no mic left on, the wide preset follows.
            moves.WaitFor("wide 17");
        }

        [Test]
        public void RCFclientLogsVotesAndMovesToTheSpeaker()
        {
            using (var device = new FakeTcpDevice())
            {
                var mic = new RCFclient("127.0.0.1", device.Port, true) { WideshotOn = true, Wideshot = 17 };
                var moves = new MoveRecorder(mic);
                mic.Connect();
                device.Accept();
                try
                {
                    // Three vote lines arrive in one chunk. Each must be split on its line end and
                    // reported separately, in order, before any move.
                    device.Send("see-discussion 1000 pre-vote 100\r\nsee-discussion 1000 vote 1 100\r\nsee-discussion 1000 end-vote 100\r\n");
                    Assert.AreEqual("vote see-discussion 1000 pre-vote 100", moves.Next(3000));
                    Assert.AreEqual("vote see-discussion 1000 vote 1 100", moves.Next(3000));
                    Assert.AreEqual("vote see-discussion 1000 end-vote 100", moves.Next(3000));
                    // The speaker line is split across two sends, so the automation must buffer
                    // until the line end arrives.
                    device.Send("see-discussion 1000 7 1");
                    device.Send("00\r\n");
                    Assert.AreEqual("move 7  True", moves.Next(3000));
                    // This line ends with a bare newline rather than "\r\n", and it still has to
                    // be read as a whole line.
                    device.Send("see-discussion 1000 off 100\n");
                    Assert.AreEqual("wide 17", moves.Next(3000));
                }
                finally { mic.Close(); }
            }
        }
    }
}
