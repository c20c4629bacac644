/*
 * Exercises the microphone automations end to end: each test drives one automation with fake input
 * and asserts on the camera moves it raises. Watch turns every Move and WideshotMove event into a
 * string in the shared moves queue, and NextMove takes from that queue with a timeout, so it works
 * whichever thread raises the event. The TCC2 tests feed either a fake TCP device or the meter
 * handler directly. The Dicentis tests run a local HTTP server whose speaker and vote replies the
 * test rewrites mid-run. The Multimedia tests raise list-change events on the static
 * MainWindowsApi, which TearDown shuts down after every test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Bosch.Dcnm.Interfaces.Api;
using Elrofen.Cameras.MikeAutomation;
using Elrofen.Cameras.MikeAutomation.Sennheiser;
using Elrofen.Cameras.MikeAutomation.Sennheiser.Devices;
using NUnit.Framework;

namespace Elrofen.Tests
{
    /// <summary>
    /// The microphone automations over SDKs and web APIs, each against a fake on 127.0.0.1.
    /// </summary>
    [TestFixture]
    public class MikeSdkAutomationTests
    {
        /// <summary>
        /// Filled by the handlers that Watch attaches, and read by NextMove or by counting; a
        /// blocking collection because events may arrive on another thread than the test's.
        /// </summary>
        private BlockingCollection<string> moves;

        [SetUp]
        public void SetUp()
        {
            // A new queue for each test, so a move raised late by one test can never be taken by
            // the next.
            moves = new BlockingCollection<string>();
        }

        [TearDown]
        public void TearDown()
        {
            // MainWindowsApi is static and outlives each test, so its provider is shut down here,
            // or the open state left by one Multimedia test would carry into the next.
            MainWindowsApi.Shutdown();
        }

        private void Watch(IMikeAutomation automation)
        {
            // The save flag is dropped; the string keeps preset and caption, so a move with an
            // empty caption ends in a space, as in "move 3 ".
            automation.Move += (preset, caption, save) => moves.Add("move " + preset + " " + caption);
            // A wideshot is recorded by preset alone, its caption being ignored.
            automation.WideshotMove += (preset, caption, save) => moves.Add("wideshot " + preset);
        }

        private string NextMove()
        {
            string move;
            // Waits up to three seconds; on timeout it returns "none", so a missing move fails the
            // equality assertion with a readable value instead of hanging.
            return moves.TryTake(out move, 3000) ? move : "none";
        }

        // ---- Sennheiser TCC2 over SSC (TCP) ----

        [Test]
        public void SennheiserTCC2_SustainedTalkerInSlice_MovesToSlicePreset()
        {
            // The fake device only listens; the automation dials it on Connect, and Accept then
            // takes that connection.
            using (var device = new FakeTcpDevice())
            {
                var tcc2 = new SennheiserTCC2("127.0.0.1", device.Port, 50, 20, 75, 8);
                Watch(tcc2);
                tcc2.Connect();
                device.Accept();
                // The meter subscriptions made before Connect are sent on the new link.
                device.ReadUntil("\"azimuth\"");
                // A beam reading puts the talker at azimuth 100 and elevation 30, before any level
                // arrives.
                SendLine(device, "{\"m\":{\"beam\":{\"azimuth\":100,\"elevation\":30}}}");
                SendLine(device, "{\"m\":{\"in1\":{\"peak\":-30}}}");
                // The two peak readings are more than a second apart, so the talker counts as
                // speaking throughout that time.
                Thread.Sleep(1100);
                SendLine(device, "{\"m\":{\"in1\":{\"peak\":-30}}}");
                // 100 degrees in 45-degree slices is the third slice.
                Assert.AreEqual("move 3 ", NextMove());
                // Closing before the using block disposes the fake, so the automation closes its
                // own link first.
                tcc2.Close();
            }
        }

        [Test]
        public void Tcc2DeviceHandler_ReportsLocationAndGeneralDeviceData()
        {
            // Drives the lower-level Tcc2 client and its handler directly, without SennheiserTCC2,
            // to see that device data lines become typed events.
            using (var device = new FakeTcpDevice())
            {
                var tcc2 = new Tcc2();
                var handler = new Tcc2DeviceHandler(tcc2);
                var events = new BlockingCollection<string>();
                // Each event is flattened to "type value", so the assertions below also check
                // which type each line was mapped to.
                handler.Events += (sender, e) => events.Add(e.EventType + " " + e.Value);
                tcc2.Connect("127.0.0.1", device.Port);
                device.Accept();
                SendLine(device, "{\"device\":{\"location\":\"Hall\"}}");
                SendLine(device, "{\"device\":{\"name\":\"Front array\"}}");
                string seen;
                // Events must come in the order the lines were sent: location first, then name.
                Assert.IsTrue(events.TryTake(out seen, 3000));
                Assert.AreEqual("Location Hall", seen);
                Assert.IsTrue(events.TryTake(out seen, 3000));
                Assert.AreEqual("Name Front array", seen);
                tcc2.Close();
                // Close ends the link and Dispose then releases the client; both are called here
                // in that order.
                tcc2.Dispose();
            }
        }

        [Test]
        public void SennheiserTCC2_TalkerAboveElevationCentre_MovesToPresetAfterSlices()
        {
            // Connect is never called: meter events are pushed straight into MeterHandler_Events,
            // so nothing needs to listen on port 1.
            var tcc2 = new SennheiserTCC2("127.0.0.1", 1, 50, 20, 75, 8);
            Watch(tcc2);
            // The elevation comes before the azimuth and the levels, so the slice is chosen with
            // the talker already known to be high.
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.Elevation, 80);
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.Azimuth, 10);
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.InputPeakLevel, -20);
            Thread.Sleep(1100);
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.InputPeakLevel, -20);
            Assert.AreEqual("move 9 ", NextMove());
        }

        [Test]
        public void SennheiserTCC2_TalkerChangesSlice_RestartsDetection()
        {
            var tcc2 = new SennheiserTCC2("127.0.0.1", 1, 50, 20, 75, 8);
            Watch(tcc2);
            // The talker starts in the slice of azimuth 10 and speaks once.
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.Azimuth, 10);
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.InputPeakLevel, -20);
            Thread.Sleep(1100);
            // After the pause the talker is at azimuth 200, another slice, so the second peak does
            // not complete the first slice's detection.
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.Azimuth, 200);
            Meter(tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType.InputPeakLevel, -20);
            // The count is read right away, without waiting for a move to turn up.
            Assert.AreEqual(0, moves.Count);
        }

        private static void Meter(SennheiserTCC2 tcc2, Tcc2MeterEventArgs.eTcc2MeterEventType type, int value)
        {
            // Calls the handler as the meter client would, with a null sender and one reading, so
            // a test can script exact sequences.
            tcc2.MeterHandler_Events(null, new Tcc2MeterEventArgs(type, value));
        }

        private static void SendLine(FakeTcpDevice device, string line)
        {
            // Each message is one line ended by CR LF.
            device.Send(line + "\r\n");
            // The short pause keeps each line a separate arrival, so readings follow one another
            // in the order sent.
            Thread.Sleep(20);
        }

        // ---- Bosch Dicentis over its JSON web API ----

        [Test]
        public void BoschDicentis_MicOnThenOff_MovesToSpeakerThenWideshot()
        {
            using (var server = new FakeDicentisServer())
            {
                // One speaker with the microphone on, whose seat id and name become preset and
                // caption of the move.
                server.Speakers = "[{\"id\":4,\"prio\":false,\"micOn\":true,\"name\":\"Anna\"}]";
                var dicentis = new BoschDicentis(server.Address, "camera", "", true, false, false) { WideshotOn = true, Wideshot = 17 };
                Watch(dicentis);
                dicentis.Connect();
                // The first move needs the client to log in and then fetch /api/speakers with the
                // session id the server gave it.
                Assert.AreEqual("move 4 Anna", NextMove());
                // The server only answers requests, so the wideshot below can come only if the
                // client fetches the speaker list again after this change.
                server.Speakers = "[{\"id\":4,\"prio\":false,\"micOn\":false,\"name\":\"Anna\"}]";
                Assert.AreEqual("wideshot 17", NextMove());
                dicentis.Close();
            }
        }

        [TestCase(true, "move 8 Chair")]
        [TestCase(false, "move 4 Anna")]
        public void BoschDicentis_ChairOverride_DecidesBetweenPrioAndGuest(bool chairOverride, string expected)
        {
            using (var server = new FakeDicentisServer())
            {
                // Two microphones on at once, seat 4 without priority and seat 8 with it, so the
                // chair override flag alone decides which seat wins.
                server.Speakers = "[{\"id\":4,\"prio\":false,\"micOn\":true,\"name\":\"Anna\"},{\"id\":8,\"prio\":true,\"micOn\":true,\"name\":\"Chair\"}]";
                var dicentis = new BoschDicentis(server.Address, "camera", "", true, false, false, chairOverride);
                Watch(dicentis);
                dicentis.Connect();
                Assert.AreEqual(expected, NextMove());
                dicentis.Close();
            }
        }

        [Test]
        public void BoschDicentis_GetVoteResults_ReadsActiveVote()
        {
            using (var server = new FakeDicentisServer())
            {
                // state 1 with one result named yes; the test reads the subject and that result's
                // value.
                server.Votes = "{\"subject\":\"Budget\",\"state\":1,\"results\":[{\"name\":\"yes\",\"value\":12}]}";
                var dicentis = new BoschDicentis(server.Address, "camera", "", true, false, false);
                dicentis.Connect();
                BoschDicentis.VotingResults votes = dicentis.GetVoteResults();
                dicentis.Close();
                Assert.AreEqual("Budget", votes.subject);
                // Single fails if the parsed results hold no entry named yes, or more than one.
                Assert.AreEqual(12, votes.results.Single(r => r.name == "yes").value);
            }
        }

        [Test]
        public void BoschDicentis_ServerRefusesRequest_ThrowsServerDescription()
        {
            using (var server = new FakeDicentisServer())
            {
                // Votes stays null, so /api/votes/active falls to the last branch: status 404 with
                // description "no active vote".
                var dicentis = new BoschDicentis(server.Address, "camera", "", true, false, false);
                dicentis.Connect();
                var error = Assert.Throws<Exception>(() => dicentis.GetVoteResults());
                dicentis.Close();
                // The exception message is the description field of the server's JSON error body,
                // not the HTTP status text.
                Assert.AreEqual("no active vote", error.Message);
            }
        }

        /// <summary>
        /// The system's web API: login gives a session id that every later request must carry.
        /// </summary>
        private sealed class FakeDicentisServer : IDisposable
        {
            /// <summary>
            /// The session id handed out at login and required in the x-dcs-sid header of every
            /// other request.
            /// </summary>
            private const string SessionId = "s-1";
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Volatile because the test thread rewrites these replies while the serving thread
            /// reads them; a null Votes means no active vote.
            /// </summary>
            public volatile string Speakers = "[]";
            public volatile string Votes;
            public readonly string Address;

            public FakeDicentisServer()
            {
                Address = "127.0.0.1:" + FakeTcpDevice.FreePort();
                listener.Prefixes.Add("http://" + Address + "/");
                listener.Start();
                // A background thread, so a serving loop that is still blocked cannot keep the
                // test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        // Blocks for one request at a time; requests are answered one by one, in
                        // arrival order.
                        HttpListenerContext context = listener.GetContext();
                        string path = context.Request.Url.AbsolutePath;
                        // The branch order matters: login is checked before the session check, so
                        // it is the only call that works without a session; any other path without
                        // the right header gets 401 before its own branch is reached.
                        if (path == "/api/login" && context.Request.HttpMethod == "POST")
                            Reply(context, 200, "{\"sid\":\"" + SessionId + "\"}");
                        else if (context.Request.Headers["x-dcs-sid"] != SessionId)
                            Reply(context, 401, "{\"code\":1,\"description\":\"no session\"}");
                        else if (path == "/api/speakers")
                            Reply(context, 200, Speakers);
                        else if (path == "/api/votes/active" && Votes != null)
                            Reply(context, 200, Votes);
                        else
                            Reply(context, 404, "{\"code\":2,\"description\":\"no active vote\"}");
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }

            private static void Reply(HttpListenerContext context, int status, string body)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                // The length is set before the body is written, so the reply goes out with a fixed
                // length.
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }

            public void Dispose()
            {
                // Closing the listener makes the blocked GetContext throw, which ends the serving
                // loop through its catch.
                listener.Close();
            }
        }

        // ---- Bosch Multimedia through the DCNM API (stand-in) ----

        [Test]
        public void BoschMultimedia_SpeakerListChanges_MovesToSeatThenWideshot()
        {
            // This constructor takes the IP as a named argument; the chair-override test below
            // leaves it out.
            var multimedia = new BoschMultimedia("admin", "", true, IP: "127.0.0.1") { WideshotOn = true, Wideshot = 17 };
            Watch(multimedia);
            multimedia.Connect();
            // The seat id becomes the preset and the participant's screen line the caption: seat
            // 12 gives "move 12" with that caption.
            MainWindowsApi.ControlSpeaker.RaiseSpeakersListChanged(Speakers(12, "Anna"));
            Assert.AreEqual("move 12 Anna", NextMove());
            // An empty speaker list means nobody is speaking, which sends the camera to wideshot
            // 17.
            MainWindowsApi.ControlSpeaker.RaiseSpeakersListChanged(new List<DcnmSpeakerInfo>());
            Assert.AreEqual("wideshot 17", NextMove());
            multimedia.Close();
        }

        [TestCase(true, "move 7 Chair")]
        [TestCase(false, "move 3 Anna")]
        public void BoschMultimedia_ChairOverride_DecidesBetweenPriorityAndSpeaker(bool chairOverride, string expected)
        {
            var multimedia = new BoschMultimedia("admin", "", true, chairOverride);
            Watch(multimedia);
            multimedia.Connect();
            MainWindowsApi.ControlSpeaker.RaiseSpeakersListChanged(Speakers(3, "Anna"));
            // Takes the move to seat 3 out of the queue, so the next take sees only what the
            // priority list change causes.
            NextMove();
            MainWindowsApi.ControlSpeaker.RaisePriorityListChanged(Speakers(7, "Chair"));
            // With the override the priority seat 7 wins; without it the move after the priority
            // change is again to seat 3.
            Assert.AreEqual(expected, NextMove());
            multimedia.Close();
        }

        [Test]
        public void BoschMultimedia_FailedOpen_NoLongerFollowsTheDevice()
        {
            // Another client holds the provider open, so this one's open fails.
            MainWindowsApi.Base.OpenAsync(t => { });
            var multimedia = new BoschMultimedia("admin", "", true);
            Watch(multimedia);
            multimedia.Connect();
            // The provider is opened again later by someone else: the failed client stays out.
            MainWindowsApi.Shutdown();
            // Shutdown and a new open make the provider open again, and the speaker change below
            // is raised on it.
            MainWindowsApi.Base.OpenAsync(t => { });
            MainWindowsApi.ControlSpeaker.RaiseSpeakersListChanged(Speakers(12, "Anna"));
            // Checked at once, without waiting, as in the slice-change test.
            Assert.AreEqual(0, moves.Count);
            multimedia.Close();
        }

        private static IList<DcnmSpeakerInfo> Speakers(int seat, string screenLine)
        {
            return new List<DcnmSpeakerInfo>
            {
                new DcnmSpeakerInfo
                {
                    // Only the seat id and the screen line end up in a move; the seat name is
                    // filled in but not asserted.
                    SeatInfo = new DcnmSeatInfo { Id = seat, Name = "Seat " + seat },
                    ParticipantInfo = new DcnmParticipantInfo { PersonInfo = new DcnmPersonInfo { ScreenLine = screenLine } }
                }
            };
        }
    }
}
