/*
 * A TCP client for a microphone system that reads XML events, keeps a list of open microphones and
 * raises camera-move events from it. Connect opens an IPv4 socket and starts an asynchronous
 * receive loop. Each read is decoded as UTF-8, joined to any cut-off text from the previous read
 * and parsed as a series of top-level elements that update the list. ComputeIt then raises Move
 * for the earliest open microphone or, when none is open, WideshotMove. Vote events spread over
 * several elements are gathered into one VoteData log entry. Outgoing messages are sent as ASCII,
 * reconnecting first if needed.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elrofen.Cameras.MikeAutomation
{
    public class ASPartnerclient : IMikeAutomation
    {

        #region private variables
        /// <summary>
        /// This is the wide-shot preset number and whether it is used. ComputeIt raises
        /// WideshotMove with this number only when the list is empty and the flag is set.
        /// </summary>
        bool wideShotOn = false;
        int wideShot = 0;
        private string myAddress = "127.0.0.1";
        private Int32 myPort = 4884;
        private Socket mySck = null;
        private byte[] rxBufferA = new byte[2048];
        /// <summary>
        /// Open microphones in the order their on-events arrived, each id at most once. ComputeIt
        /// uses the first entry.
        /// </summary>
        private List<microphoneOnEvent> mikesOn = new List<microphoneOnEvent>();
        private bool mikeAutoOn = true;
        /// <summary>
        /// Holds the markup of a vote being collected, from its parliamentarianVotedEvent element
        /// up to an element containing &lt;/vote&gt;. It is empty when no vote is in progress.
        /// </summary>
        private string currentVoteCommands = String.Empty;
        // Text of an event cut off by the end of a read, and the bytes of a cut-off character.
        private string rxPending = String.Empty;
        private Decoder rxDecoder = Encoding.UTF8.GetDecoder();
        #endregion
        #region public Events

        /// <summary>
        /// Move carries the seat id, the speaker and true. WideshotMove carries the wide-shot
        /// number, an empty caption and false.
        /// </summary>
        public event MoveHandler Move;
        public event MoveHandler WideshotMove;
        public event LogHandler Log;
        #endregion

        #region Constructors
        public ASPartnerclient(string address, int port)
        {
            this.myAddress = address;
            this.myPort = port;
            this.mikesOn = new List<microphoneOnEvent>();
        }
        #endregion

        #region Properties


        public string Address
        {
            get
            { return myAddress; }
            set
            {
                myAddress = value;
            }
        }
        public int Port
        {
            get
            { return myPort; }
            set
            {
                myPort = value;
            }
        }
        public bool MikeAutoOn
        {
            get { return mikeAutoOn; }
            set { mikeAutoOn = value; }
        }

        #endregion

        #region Virtual methods
        /// <summary>
        /// Does nothing without subscribers. The handler receives the message before the type, the
        /// reverse of this method's parameter order.
        /// </summary>
        protected void OnLog(MikeMessageType type, string message)
        {
            if (Log != null)
                Log(message, type);
        }

        protected void OnSendCaption(int seat, string caption)
        {
            if (this.Move != null)
                this.Move(seat, caption, true);
        }
        #endregion

        #region IMikeAutomation Members
        /// <summary>
        /// connects to a host
        /// </summary>
        public void Connect()
        {
            // Any failure is rethrown as a plain Exception whose message is the resource prefix
            // plus the original message. This covers a failed lookup, a refused connection, or a
            // host with no IPv4 address (Array.Find then returns null and the endpoint constructor
            // throws).
            try
            {
                if (mySck != null && mySck.Connected)
                {
                    mySck.Shutdown(SocketShutdown.Both);
                    System.Threading.Thread.Sleep(10);
                    mySck.Close();
                }

                mySck = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Cleared so that cut-off text or undecoded bytes from the previous connection are
                // not joined to the new stream.
                rxPending = String.Empty;
                rxDecoder.Reset();

                // server'e bağlanma isteği
                // The socket is IPv4, so the first IPv4 address of the host is taken.
                IPEndPoint remoteEnd = new IPEndPoint(Array.Find(Dns.GetHostEntry(myAddress).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), myPort);

                mySck.Connect(remoteEnd);


                SetupRecieveCallback(mySck);

            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Error_while_connecting_to + ex.Message);
            }
        }

        /// <summary>
        /// The socket is passed as the async state, so the callback ends the read on the socket
        /// that began it. A failure to begin is logged rather than thrown, and the receive loop
        /// then stops.
        /// </summary>
        public void SetupRecieveCallback(Socket sock)
        {
            try
            {
                AsyncCallback recieveData = new AsyncCallback(OnRecievedData);
                sock.BeginReceive(rxBufferA, 0, rxBufferA.Length, SocketFlags.None, recieveData, sock);
            }
            catch (Exception ex)
            {
                OnLog(MikeMessageType.Error, ex.Message);
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Called after every fully parsed chunk, even one with no microphone event, so the current
        /// move is raised again. Example: on-events for seats 5 then 7 give Move(5, speaker of 5,
        /// true). After 5's off-event it is Move(7, ...). After 7's off-event it is WideshotMove if
        /// the wide shot is on.
        /// </summary>
        private void ComputeIt()
        {
            lock (this.mikesOn)
            {
                if (this.mikesOn.Count == 0)
                {

                    if (this.wideShotOn && this.WideshotMove != null)
                        this.WideshotMove(wideShot, String.Empty, false);
                }
                else
                {
                    OnSendCaption(mikesOn[0].id, mikesOn[0].speaker);

                }
            }
        }

        private void OnRecievedData(IAsyncResult ar)
        {
            Socket sock = (Socket)ar.AsyncState;
            try
            {
                // After Close the socket is no longer connected, so a late callback does nothing
                // and starts no new read.
                if (sock != null && sock.Connected)
                {
                    int nBytesRec = sock.EndReceive(ar);
                    // Zero bytes means the server closed the connection. The socket is closed here
                    // and nothing in this class reconnects it.
                    if (nBytesRec > 0)
                    {
                        // The decoder keeps the bytes of a character split across two reads.
                        char[] rxChars = new char[nBytesRec];
                        string sRecieved = new string(rxChars, 0, rxDecoder.GetChars(rxBufferA, 0, nBytesRec, rxChars, 0));

                        Console.WriteLine(sRecieved);
                        OnLog(MikeMessageType.Rx, sRecieved);
                        OnLog(MikeMessageType.RxEnd, String.Empty);

                        try
                        {
                            System.Xml.XmlDocument xml = new XmlDocument();
                            // Wrapped in a root element so that several top-level events in one
                            // chunk parse as one document; a chunk ending mid-element fails to
                            // parse and is kept below, to be read again with the next one.
                            sRecieved = rxPending + sRecieved;
                            rxPending = String.Empty;
                            // Example: the chunk <a/><b/> becomes <root><a/><b/></root>, which has
                            // two child nodes.
                            xml.LoadXml("<root>" + sRecieved + "</root>");

                            foreach (System.Xml.XmlNode node in xml.DocumentElement.ChildNodes)
                            {
                                // The event type is chosen by a substring search of the element's
                                // markup, and XmlSerializer then reads that same markup again.
                                StringReader sr = new StringReader(node.OuterXml);
                                if (node.OuterXml.Contains("microphoneOnEvent"))
                                {
                                    XmlSerializer xs = new XmlSerializer(typeof(microphoneOnEvent));
                                    var evt = (microphoneOnEvent)xs.Deserialize(sr);
                                    // A repeated on-event for an id already in the list is
                                    // ignored, so the first event's speaker is kept.
                                    bool alreadyAdded = false;
                                    foreach (var added in mikesOn)
                                    {
                                        if (added.id == evt.id)
                                        {
                                            alreadyAdded = true;
                                            break;
                                        }
                                    }
                                    if (!alreadyAdded)
                                        mikesOn.Add(evt);
                                }
                                if (node.OuterXml.Contains("microphoneOffEvent"))
                                {
                                    XmlSerializer xs = new XmlSerializer(typeof(microphoneOffEvent));
                                    var evt = (microphoneOffEvent)xs.Deserialize(sr);
                                    // Only the first entry with the id is removed. An off-event
                                    // for an id not in the list changes nothing.
                                    for (int i = 0; i < mikesOn.Count; i++)
                                    {
                                        if (evt.id == mikesOn[i].id)
                                        {
                                            mikesOn.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }
                                // Vote handling runs on every node, in addition to the microphone
                                // checks. Example: a vote start element A, then B, then C
                                // containing </vote> are logged as one VoteData entry A+B+C, each
                                // trimmed, and the buffer is then emptied.
                                if (node.OuterXml.Contains("<parliamentarianVotedEvent version=\"1.0\">"))
                                {
                                    currentVoteCommands += node.OuterXml.Trim();
                                }
                                else if (!currentVoteCommands.Equals(String.Empty))
                                {
                                    if (node.OuterXml.Contains("</vote>"))
                                    {
                                        OnLog(MikeMessageType.VoteData, currentVoteCommands + node.OuterXml.Trim());
                                        currentVoteCommands = String.Empty;
                                    }
                                    else
                                    {
                                        currentVoteCommands += node.OuterXml.Trim();

                                    }
                                }
                            }
                            this.ComputeIt();
                        }
                        catch (XmlException ex)
                        {
                            // Text cut off by the end of the read fails past its last '>'; other
                            // faults are logged and dropped.
                            string[] lines = ("<root>" + sRecieved).Split('\n');
                            // Example: for the chunk <x/><y the wrapped text has one line. The
                            // last '>' belongs to <x/>, and the error falls inside <y, so the
                            // whole chunk is kept. LoadXml failed, so no node had been handled
                            // yet, and <x/> is processed exactly once, together with the next
                            // chunk.
                            if (ex.LineNumber == lines.Length && ex.LinePosition > lines[lines.Length - 1].LastIndexOf('>') + 1)
                                rxPending = sRecieved;
                            else
                                OnLog(MikeMessageType.Error, ex.ToString());
                        }
                        catch (Exception ex)
                        {
                            // Any other failure, such as XmlSerializer rejecting an element, stops
                            // the node loop. List changes from earlier nodes stay, while later
                            // nodes and ComputeIt are skipped.
                            Console.WriteLine(ex.ToString());
                            OnLog(MikeMessageType.Error, ex.ToString());
                        }

                        // The next read is started after every chunk, whether or not it parsed.
                        SetupRecieveCallback(sock);
                    }
                    else
                    {
                        Console.WriteLine("Client {0}, disconnected", sock.RemoteEndPoint);
                        sock.Shutdown(SocketShutdown.Both);
                        sock.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // EndReceive failures, such as a reset connection, land here. No new read is
                // started, so the loop stays stopped until Connect runs again.
                OnLog(MikeMessageType.Error, "OnRecievedData error: " + ex.Message);
            }
        }

        /// <summary>
        /// closes the socket connection
        /// </summary>
        public void Close()
        {
            // mySck keeps the closed object, so the next send sees an unconnected socket and
            // reconnects.
            if (mySck != null && mySck.Connected)
            {
                mySck.Shutdown(SocketShutdown.Both);
                mySck.Close();
            }
        }

        public void SendGetMessage()
        {
            // The list is replaced with an empty one and the connection is reopened before the
            // request goes out. Open microphones are therefore rebuilt only from events received
            // afterwards.
            mikesOn = new List<microphoneOnEvent>();
            Close();
            Connect();
            send(Resources.get_microphones_message);
        }

        /// <summary>
        /// sends a string with only one line break in the end
        /// </summary>
        /// <param name="message">message sent to server</param>
        private void send(string message)
        {

            if (mySck == null || !mySck.Connected)
            {
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    throw new Exception(Resources.Error_while_connecting_to + ex.Message);
                }

            }
            try
            {

                // ASCII encoding turns any non-ASCII character into '?'. No line break is added
                // here.
                Byte[] bytesent = Encoding.ASCII.GetBytes(message.ToCharArray());
                mySck.Send(bytesent, bytesent.Length, SocketFlags.None);
                OnLog(MikeMessageType.Tx, message);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Error_while_sending + ex.Message);
            }
        }

        #endregion

        public int Wideshot
        {
            get
            {
                return wideShot;
            }
            set
            {
                wideShot = value;
            }
        }

        public bool WideshotOn
        {
            get
            {
                return wideShotOn;
            }
            set
            {
                wideShotOn = value;
            }
        }

        #region IMikeAutomation Members


        public int Chairman
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        #endregion

    }
}
