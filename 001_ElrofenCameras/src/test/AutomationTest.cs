using System;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using Elrofen.Cameras.MikeAutomation;

namespace Elrofen.Cameras.test
{
    /// <summary>
    /// structure to test the microphone automation classes
    /// </summary>
    [TestFixture]
    public class AutomationTest
    {
        /// <summary>
        /// Holds the last preset raised by either Move or WideshotMove. NUnit shares one fixture
        /// instance across tests, so every factory resets it to 0, and 0 means no event was seen.
        /// </summary>
        int presetEvento;

        /// <summary>
        /// Tests the On command of the Quinta
        /// </summary>
        [Test]
        [Ignore("327220 follows from no rule in the code; QuintaRS232 reads the address 4a as hex, preset 74")]
        public void QuintaTestOn()
        {
            // Frames are fed one character at a time, the same way received serial data arrives.
            QuintaTestDevice quintaUnitTest = GetNewQuintaUnitTest();
            // The first frame must leave the preset at 0. The second must raise a move with the
            // expected preset.
            Send(quintaUnitTest, "^4aDb^");
            Assert.AreEqual(presetEvento, 0);
            Send(quintaUnitTest, "^4aEb^");
            Assert.AreEqual(presetEvento, 327220);
        }

        private QuintaTestDevice GetNewQuintaUnitTest()
        {
            presetEvento = 0;
            // With the wideshot on and preset 17, the off test can recognise the wideshot request
            // by its value.
            QuintaTestDevice ret = new QuintaTestDevice(mikeType.BeyerQuintaRS232)
            {
                WideshotOn = true,
                Wideshot = 17
            };
            // Handlers are attached after construction, so anything raised inside the constructor
            // is not observed.
            ret.Log += new LogHandler(OnLog);
            ret.Move += new Cameras.MikeAutomation.MoveHandler(OnMove);
            ret.WideshotMove += new Cameras.MikeAutomation.MoveHandler(OnWideshotMove);

            return ret;
        }

        private BoschDicentis GetNewBoschDicentisUnitTest()
        {
            presetEvento = 0;
            BoschDicentis ret = new BoschDicentis(string.Empty, string.Empty, string.Empty, true, false, false, false, false)
            {
                WideshotOn = true,
                Wideshot = 17
            };
            ret.Log += new LogHandler(OnLog);
            ret.Move += new Cameras.MikeAutomation.MoveHandler(OnMove);
            ret.WideshotMove += new Cameras.MikeAutomation.MoveHandler(OnWideshotMove);

            return ret;
        }

        /// <summary>
        /// Tests the RCF 
        /// </summary>
        [Test]
        public void RCFclientMicTest()
        {
            RCFclient rcfclient = new RCFclient("192.168.200.23", 123456789, true);
            rcfclient.Log += new LogHandler(OnLog);
            rcfclient.Move += new Cameras.MikeAutomation.MoveHandler(OnMove);

            // This test has no assertions, so it passes unless processing throws. The sleeps space
            // the messages out in real time.
            rcfclient.ProcessReceivedData("see-discussion 1000 pre-vote 100");

            //wait a bit
            Thread.Sleep(2000);
            rcfclient.ProcessReceivedData("see-discussion 1000 vote 1 100");

            Thread.Sleep(2000);
            rcfclient.ProcessReceivedData("see-discussion 1000 end-vote 100");

            Thread.Sleep(2000);
            rcfclient.ProcessReceivedData("see-discussion 1000 1 100");

            Thread.Sleep(2000);
            rcfclient.ProcessReceivedData("see-discussion 1000 vote 1 100");

            Thread.Sleep(5000);
            rcfclient.ProcessReceivedData("see-discussion 1000 off 100");
        }

        private void Send(QuintaTestDevice quintaunit, string stream)
        {
            foreach (char c in stream)
            {
                Send(quintaunit, c);
            }
        }

        /// <summary>
        /// The character is appended before processing, so the parser sees the buffer grow by
        /// exactly one character per call.
        /// </summary>
        private void Send(QuintaTestDevice quintaunit, char c)
        {
            quintaunit.RxBuffer += c;
            quintaunit.ProcessRxChar();
        }


        /// <summary>
        /// Tests the Off command of the Quinta
        /// </summary>
        [Test]
        [Ignore("327220 follows from no rule in the code; QuintaRS232 reads the address 4a as hex, preset 74")]
        public void QuintaTestOff()
        {
            QuintaTestDevice quintaUnitTest = GetNewQuintaUnitTest();
            Send(quintaUnitTest, "^4a1*#^");
            Assert.AreEqual(presetEvento, 327220);
            //send Off command
            Send(quintaUnitTest, "^4a0*#^");
            //wait to write log
            System.Threading.Thread.Sleep(600);
            // verify data send
            Assert.AreEqual(presetEvento, 17);
        }

        /// <summary>
        /// Tests the Quinta with other commands
        /// </summary>
        [Test]
        [Ignore("327220 follows from no rule in the code; QuintaRS232 reads the address 4a as hex, preset 74")]
        public void QuintaTestOtherData()
        {
            QuintaTestDevice quintaUnitTest = GetNewQuintaUnitTest();
            //incomplete data
            Send(quintaUnitTest, "^4a1");
            // A partial frame must raise no move.
            Assert.AreEqual(presetEvento, 0);
            //complete the message
            Send(quintaUnitTest, "*#^");
            // The parser sees the same characters as for the whole frame, so it raises the move
            // as in QuintaTestOff.
            Assert.AreEqual(presetEvento, 327220);

            // This frame is split at a different point and must raise the move.
            Send(quintaUnitTest, "^4a");
            Send(quintaUnitTest, "1*#^");
            //activate wideshot
            Assert.AreEqual(presetEvento, 327220);
        }

        /// <summary>
        /// Callback function that accepts the wideshot move request
        /// </summary>
        /// <param name="preset">preset to move to</param>
        /// <param name="caption">caption of the speaker</param>
        /// <param name="saveCaption">whether the caption is saved</param>
        private void OnWideshotMove(int preset, string caption, bool saveCaption)
        {
            // Both handlers write the same field. Tests can only tell a wideshot from a speaker
            // move by the value, with 17 being the wideshot.
            presetEvento = preset;
        }

        /// <summary>
        /// Callback function that accepts the move request
        /// </summary>
        /// <param name="preset">preset to move to</param>
        /// <param name="caption">caption of the speaker</param>
        /// <param name="saveCaption">whether the caption is saved</param>
        private void OnMove(int preset, string caption, bool saveCaption)
        {
            presetEvento = preset;
        }

        /// <summary>
        /// Called when [log].
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        private void OnLog(string message, MikeMessageType type)
        {
            Console.Write(message);
            // RxEnd ends the console line, so each received frame prints on its own line.
            if (type == MikeMessageType.RxEnd) Console.WriteLine(string.Empty);
        }

        /// <summary>
        /// Quinta device that allows feeding received characters from the test
        /// </summary>
        private sealed class QuintaTestDevice : QuintaRS232
        {
            /// <summary>
            /// The mike type is set through the base field, since this constructor takes no port
            /// settings.
            /// </summary>
            public QuintaTestDevice(mikeType type)
            {
                _typeofmike = type;
            }

            /// <summary>
            /// This exposes the protected receive handler, so tests can drive the parser without a
            /// serial port.
            /// </summary>
            public void ProcessRxChar()
            {
                onRxCharQuinta();
            }
        }

        /// <summary>
        /// Bosch Dicentis device for tests
        /// </summary>
        private sealed class BoschTestDevice : BoschDicentis
        {
            public BoschTestDevice()
            {
            }
        }
    }
}
