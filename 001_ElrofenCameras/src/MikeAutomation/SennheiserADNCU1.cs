/*
 * Follows which microphones are talking on a conference unit reached over TCP and turns that into
 * camera preset moves. Connect opens the socket and arms an asynchronous receive. Each received
 * chunk is decoded as ASCII and matched against one of two speaker-report formats, chosen by the
 * ADND1 flag. Every on or off report updates the activePresets list, which only the receive
 * callback touches. An 'on' report raises Move at once, while the last 'off' report can start a
 * 500 ms thread that raises WideshotMove unless another speaker turns on first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Elrofen.Cameras.MikeAutomation
{
	public class SennheiserADNCU1 : IMikeAutomation
	{
		private Socket m_Listener_MikeAutomation;
        /// <summary>
        /// Preset passed to WideshotMove when the last speaker goes off and WideshotOn is set; it
        /// is set through the Wideshot property.
        /// </summary>
        private int wide_m_nPreset=0;
        private int curPreset = 0;
        private bool wideshot = false;
        private bool mikeAutoOn = true;
        private int chair = 0;
        private bool chaired = false;
        /// <summary>
        /// Thread running widetimer, kept so that a new 'on' report or a newer wide request can
        /// abort a pending wide shot.
        /// </summary>
        private Thread wideshotTimer;
		/// <summary>
		/// Receive buffer shared by every BeginReceive. A read returns at most 256 bytes, and each
		/// read is decoded and parsed on its own.
		/// </summary>
		private byte[] m_DataBuffer_MikeAutomation = new byte[256];

		private string m_IP = "127.0.0.1";
		private int m_nPort = 53252;
        private LogHandler m_LogHandler;
        private MoveHandler m_MoveHandler;
        private MoveHandler m_WideMoveHandler;
        /// <summary>
        /// Speakers currently on, in the order they were first turned on, with no duplicates.
        /// Entries are speaker numbers from readPrefix or the parsed id, not list positions.
        /// </summary>
        private List<int> activePresets = new List<int>();

        /// <summary>
        /// When true, reports are read as speaker elements and the id is used as it stands; when
        /// false, NETZ_ reports are read and the id goes through readPrefix.
        /// </summary>
        bool ADND1;

		//**** EventHandler ****
		public event LogHandler Log
		{
			add { m_LogHandler += value; }
			remove { m_LogHandler -= value; }
		}

        public event MoveHandler Move
        {
            add { m_MoveHandler += value; }
            remove { m_MoveHandler -= value; }
        }

        public event MoveHandler WideshotMove
        {
            add { m_WideMoveHandler += value; }
            remove { m_WideMoveHandler -= value; }
        }
		
		/// <summary>
		/// Connects on demand before sending, and rethrows any connect or send failure as a plain
		/// Exception whose message starts with the stage that failed. The bytes are logged as hex
		/// pairs, e.g. 01-0A, before they go out.
		/// </summary>
		private void SendCommand(byte[] data)
		{
			if(!this.IsConnected())
			{
				try
				{
					Connect();
				}
				catch(Exception ex)
				{
					throw new Exception("Connect Failed! (" + ex.Message);
				}
			}
			try
			{
				OnLog(BitConverter.ToString(data), MikeMessageType.Tx);
				m_Listener_MikeAutomation.Send(data, data.Length, SocketFlags.None);
			}
			catch(Exception ex)
			{
				throw new Exception("Send Failed! (" + ex.Message);
			}
		}

        public bool IsConnected()
        {
			if(m_Listener_MikeAutomation == null)
				return false;

            try
            {
                if (!m_Listener_MikeAutomation.Connected)
                    return false;
                // Poll with a 1 microsecond timeout also reports the socket as readable when the
                // peer has closed. Readable with nothing available is therefore taken as a closed
                // link, and that combination returns false.
                return !((m_Listener_MikeAutomation.Poll(1, SelectMode.SelectRead)) && (m_Listener_MikeAutomation.Available == 0));
            }
            catch (SocketException)
            {	// if it's in this error it's no longer connected to the server
                return false;
            }
        }

        public void Connect()
        {
            try
            {
				// A live socket is shut down and closed before a new one replaces it, with a 10 ms
				// pause between shutdown and close.
				if(IsConnected() == true)
                {
                    m_Listener_MikeAutomation.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(10);
                    m_Listener_MikeAutomation.Close();
                }
				
				m_Listener_MikeAutomation = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				// Only the first address returned for the host name is tried.
				IPEndPoint ipEndPoint1 = new IPEndPoint(Dns.GetHostAddresses(m_IP)[0], m_nPort);
				m_Listener_MikeAutomation.Connect(ipEndPoint1); 

				// Setup WaitForData on this socket
				SetupRecieveCallback(m_Listener_MikeAutomation);
            }
            catch(Exception ex)
            {
                // Wraps every failure, including DNS errors and refused connections, in one plain
                // Exception with a stage prefix.
                throw new Exception("Connect failed! (" + ex.Message);
            }
        }

		//**** Protected Methods ****
		protected void OnLog(string message, MikeMessageType type)
        {
			if(m_LogHandler != null)
				m_LogHandler(message, type);
        }

        protected void OnMove(int preset, string caption, bool saveCaption)
        {
            if (m_MoveHandler != null)
                m_MoveHandler(preset, caption, saveCaption);
        }

        protected void OnWideshotMove(int preset, string caption, bool saveCaption)
        {
            if (m_WideMoveHandler != null)
                m_WideMoveHandler(preset, caption, saveCaption);
        }

        /// <summary>
        /// Runs on its own thread: it waits 500 ms, then raises WideshotMove with the wide preset.
        /// Aborting the thread during the sleep throws ThreadAbortException, which is caught here,
        /// so no move is raised.
        /// </summary>
        private void widetimer()
        {
            try
            {
                Thread.Sleep(500);

                OnWideshotMove(wide_m_nPreset, string.Empty, false);
            }
            catch (ThreadAbortException)
            {
                Console.Write("* Time reset off\n");
            }
        }

        /// <summary>
        /// Turns a NETZ_ speaker token into one integer by mapping its prefix to a base in the
        /// hundreds of millions and adding the rest. For +02 and +04 all three prefix characters
        /// are dropped; for the other prefixes only the first two are. So +10123 becomes 200000000
        /// + int.Parse("0123") = 200000123, and an unlisted +5123 becomes 500000000 + 123. An empty
        /// remainder, as with +02 alone, makes int.Parse throw, and the caller's parsing catch logs
        /// that.
        /// </summary>
        private int readPrefix(string cmd)
        {
            int ret;

            if (cmd.StartsWith("+02"))
            {
                ret = 0;
                cmd = cmd.Substring(3);
            }
            else if (cmd.StartsWith("+04"))
            {
                ret = 100000000;
                cmd = cmd.Substring(3);
            }
            else if (cmd.StartsWith("+10"))
            {
                ret = 200000000;
                cmd = cmd.Substring(2);
            }
            else if (cmd.StartsWith("+12"))
            {
                ret = 300000000;
                cmd = cmd.Substring(2);
            }
            else if (cmd.StartsWith("+13"))
            {
                ret = 400000000;
                cmd = cmd.Substring(2);
            }
            else
            {
                ret = 500000000;
                cmd = cmd.Substring(2);
            }

            ret += int.Parse(cmd);

            return ret;
        }

		/// <summary>
		/// Receive callback armed by SetupRecieveCallback. The next receive is armed only after
		/// this chunk is handled, so calls for one socket never overlap and activePresets needs no
		/// lock. A zero-byte read means the peer closed: the socket is shut down and not re-armed.
		/// Other failures, such as EndReceive throwing, are logged and also stop receiving.
		/// </summary>
		public void OnRecievedData(IAsyncResult ar)
		{
			try
			{
				if(m_Listener_MikeAutomation != null && m_Listener_MikeAutomation.Connected == true)
				{
					int nReadSize = m_Listener_MikeAutomation.EndReceive(ar);
					if(nReadSize > 0)
					{
						string str = Encoding.ASCII.GetString(m_DataBuffer_MikeAutomation, 0, nReadSize);

						OnLog(str, MikeMessageType.Rx);
						OnLog(string.Empty, MikeMessageType.RxEnd);

                        // A parsing failure is logged and skips the remaining matches in this
                        // chunk, but receiving still continues below.
                        try
                        {
                            Regex regex;
                            if (!ADND1)
                            {
                                // Group 1 is the '+'-led speaker token and group 2 a state of one
                                // or two digits; e.g. NETZ_+0412_1 gives speaker 100000012 and
                                // state 1.
                                regex = new Regex(@"NETZ_(\+[0-9]+)_([0-9]{1}[0-9]{0,1})");
                            }
                            else
                            {
                                // Matches elements such as <speaker id="12" state="1" /> only with
                                // the attributes in this exact order and spacing.
                                regex = new Regex(@"<speaker id=""([0-9]{1,4})"" state=""([0-9]{1,2})"" />");
                            }
                            MatchCollection mc = regex.Matches(str);
                            foreach (Match m in mc)
                            {
                                if (m.Success)
                                {
                                    int speaker = 0;
                                    if (!ADND1)
                                    {
                                        speaker = readPrefix(m.Groups[1].Value);
                                    }
                                    else
                                    {
                                        speaker = int.Parse(m.Groups[1].Value);
                                    }
                                        
                                    int state = int.Parse(m.Groups[2].Value);

                                    // Only states 1 and 7 are acted on; any other state is
                                    // ignored.
                                    if (state == 1)
                                    { // speaker on
                                        // A speaker turning on cancels a pending wide shot.
                                        if (wideshotTimer != null && wideshotTimer.IsAlive)
                                            wideshotTimer.Abort();

                                        // A repeated 'on' for a speaker already listed is not
                                        // added again, but Move is still raised.
                                        bool alreadyAdded = false;
                                        foreach (int pre in activePresets)
                                        {
                                            if (pre == speaker)
                                            {
                                                alreadyAdded = true;
                                                break;
                                            }
                                        }
                                        if (!alreadyAdded)
                                        {
                                            activePresets.Add(speaker);
                                        }

                                        OnMove(speaker, string.Empty, false);
                                        curPreset = speaker;
                                    }
                                    else if (state == 7)
                                    { // speaker off
                                        // An 'off' for a speaker that is not in the list changes
                                        // nothing.
                                        bool found = false;

                                        // determine where in the active presets is the one speaker that has turned off
                                        int i = 0;
                                        foreach (int pre in activePresets)
                                        {
                                            if (pre == speaker)
                                            {
                                                found = true;
                                                break;
                                            }
                                            i++;
                                        }
 
                                        // if the preset is found remove it from the list and do some stuff
                                        if (found)
                                        {
                                            activePresets.RemoveAt(i);
                                            // The wide shot is scheduled only when WideshotOn is
                                            // set; otherwise no move is raised when the last
                                            // speaker goes off.
                                            if (activePresets.Count == 0)
                                            {
                                                // no active presets
                                                if (wideshot)
                                                {
                                                    if (wideshotTimer != null && wideshotTimer.IsAlive)
                                                        wideshotTimer.Abort();

                                                    // Any earlier timer is aborted first, so only one
                                                    // delayed wide shot is pending.
                                                    wideshotTimer = new Thread(widetimer);
                                                    wideshotTimer.Start();
                                                }
                                            }
                                            else
                                            {
                                                // otherwise swith to the most recently turned on speaker (head of list)
                                                if (wideshotTimer != null && wideshotTimer.IsAlive)
                                                    wideshotTimer.Abort();

                                                // Falls back to the last remaining entry, the
                                                // speaker added most recently. For example, with [3,
                                                // 8, 5] and 5 turning off, Move goes to 8.
                                                int newPIn = activePresets[activePresets.Count - 1];
                                                OnMove(newPIn, string.Empty, false);
                                                curPreset = newPIn;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            OnLog("Mike automation parsing error: " + ex.Message, MikeMessageType.Error);
                        }

						// Setup next wait since they come in one at a time
						SetupRecieveCallback(m_Listener_MikeAutomation);
					}
					else
					{
                        Console.WriteLine("{0} disconnected", m_Listener_MikeAutomation.RemoteEndPoint);
						m_Listener_MikeAutomation.Shutdown(SocketShutdown.Both);
						m_Listener_MikeAutomation.Close();
					}
				}
			}
			catch(Exception e)
			{
				OnLog("Mike automation parsing error: "+ e.Message, MikeMessageType.Error);
			}
		}

        /// <summary>
        /// Same delayed pattern as widetimer, but raises Move with the Chairman preset after 500 ms
        /// unless it is aborted.
        /// </summary>
        private void chairtimer()
        {
            try
            {
                Thread.Sleep(500);

                OnMove(chair, string.Empty, false);
            }
            catch (ThreadAbortException)
            {
                Console.Write("* Time reset off\n");
            }
        }
		
		/// <summary>
		/// Arms one asynchronous read into the shared buffer with OnRecievedData as the callback. A
		/// failure to arm is logged, not thrown.
		/// </summary>
		public void SetupRecieveCallback(Socket sock)
		{
			try
			{
				AsyncCallback recieveData = new AsyncCallback(OnRecievedData);
				sock.BeginReceive(m_DataBuffer_MikeAutomation, 0, m_DataBuffer_MikeAutomation.Length, SocketFlags.None, recieveData, sock);
			}
			catch(Exception e)
			{
				OnLog("Mike automation setup receive callback failed! "+ e.Message, MikeMessageType.Error);
			}
		}

		/// <summary>
		/// Does nothing when the socket was never created or is already disconnected.
		/// </summary>
		public void Close()
		{
			if((m_Listener_MikeAutomation != null) && (m_Listener_MikeAutomation.Connected))
			{
				m_Listener_MikeAutomation.Shutdown(SocketShutdown.Both);
				m_Listener_MikeAutomation.Close();
			}
		}

        public void SendGetMessage()
        {}

		public void refreshSpeakers()
        {}

		/// <summary>
		/// Plain accessors over the fields. widetimer and chairtimer read the presets when they
		/// fire, so a change made during the 500 ms wait is used.
		/// </summary>
		public bool MikeAutoOn { get => mikeAutoOn; set => mikeAutoOn = value; }
		public bool WideshotOn { get => wideshot; set => wideshot = value; }
		public int Wideshot { get => wide_m_nPreset; set => wide_m_nPreset = value; }
		public int Chairman { get => chair; set => chair = value; }

		/// <summary>
		/// The ADND1 flag fixes the report format for the object's lifetime. The address may be a
		/// host name, resolved again on each Connect.
		/// </summary>
		public SennheiserADNCU1(string address, int port, bool ADND1 = false)
		{
			m_IP = address;
			m_nPort = port;
			this.ADND1 = ADND1;
		}
	}
}
