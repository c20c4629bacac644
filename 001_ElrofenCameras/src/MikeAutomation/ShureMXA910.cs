/*
 * Drives camera selection from a microphone array's mute reports over TCP. Received text is
 * scanned for fader reports. An unmuted device stamps its slot in _becameActive with the current
 * Unix second and clears wide slot 0; a muted one clears its slot and, when no mike is left,
 * stamps slot 0. A 500 ms System.Timers.Timer reads the same array under _currentCameraStateLock
 * and moves _currentChannel to a slot that has been active past its minimum time. Move, or
 * WideshotMove for slot 0, is raised only when the channel changes. SetLayout sends fader commands
 * back on the same socket.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace Elrofen.Cameras.MikeAutomation
{
	public class ShureMXA910 : IMikeAutomation
	{
		private Socket m_Listener_MikeAutomation;
        private int wide_m_nPreset=0;
        private int curPreset = 0;
        private bool wideshot = false;
        private bool mikeAutoOn = true;
        private int chair = 0;
        private bool chaired = false;
        private Thread wideshotTimer;
		private byte[] m_DataBuffer_MikeAutomation = new byte[256];

		private string m_IP = "127.0.0.1";
		private int m_nPort = 2202;
        private LogHandler m_LogHandler;
        private MoveHandler m_MoveHandler;
        private MoveHandler m_WideMoveHandler;
        private List<int> activePresets = new List<int>();

		protected int _currentChannel;				// Channel of unmuted mike, wide channel is 0
		protected int layoutNumber;

		/// <summary>
		/// Ten slots indexed by channel, each holding the Unix second it became active, or null.
		/// Slot 0's start value of 1 is older than any real timestamp.
		/// </summary>
		protected long?[] _becameActive = { 1, null, null, null, null, null, null, null, null, null }; // By default wide mode is on start (null is inactive state)
		/// <summary>
		/// Guards _becameActive and _currentChannel between the receive callbacks and the timer
		/// thread.
		/// </summary>
		protected object _currentCameraStateLock = new object();
		/// <summary>
		/// Milliseconds; GetMinActiveTimeBeforeFocus turns this into seconds to match the
		/// timestamps.
		/// </summary>
		protected int _minActiveTimeBeforeFocus = 2000;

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
		/// Starts a timer whose Elapsed handler runs on the thread pool every 500 ms.
		/// </summary>
		public void InitCheckForCameraChangeTimer()
		{
			var timer = new System.Timers.Timer();

			timer.Elapsed += (object sender, ElapsedEventArgs e) =>
			{
				lock (_currentCameraStateLock)
				{
					long? currentTime = CurrentTimeAsTimetamp();
					int prevChannel = _currentChannel;
					// Scans channels in ascending order. Each candidate must be strictly older
					// than the channel chosen so far, which may change during the loop, and ties
					// keep the lower index; a null current slot lets any eligible slot take over.
					// Stamps are whole seconds, so with the 2 s default a mike stamped at 100 is
					// taken at second 103, because 102 - 100 = 2 is not greater than 2.
					for (int i = 0; i <= 9; ++i)
					{
						if (_becameActive[i] != null)
						{
							if (!_becameActive[_currentChannel].HasValue || _becameActive[i] < _becameActive[_currentChannel])
							{
								long? timeDiff = currentTime - _becameActive[i];     // Camera switches only after min time is reached
								if (timeDiff > GetMinActiveTimeBeforeFocus(i))
									_currentChannel = i;    // Change current camera
							}
						}
					}
					// Events fire only on a change, so a steady state raises nothing and the
					// starting wide channel is not announced.
					if (prevChannel != _currentChannel)
					{
						if (_currentChannel == 0)
							OnWideshotMove(wide_m_nPreset, string.Empty, false);
						else
							OnMove(_currentChannel, string.Empty, false);
					}
				}
			};
			timer.Interval = 500;
			timer.Enabled = true;
		}

		/// <summary>
		/// Used by the constructor; a new address applies on the next Connect.
		/// </summary>
		protected void SetAddress(string address, int port)
		{
			m_IP = address;
			m_nPort = port;
		}

		/// <summary>
		/// Connects on demand and rethrows failures with a stage prefix.
		/// </summary>
		private void SendCommand(byte[] data)
        {
            if (!this.IsConnected())
            {
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    throw new Exception("Connect Failed! (" + ex.Message);
                }
            }
            try
            {
                OnLog(BitConverter.ToString(data), MikeMessageType.Tx);
                m_Listener_MikeAutomation.Send(data, data.Length, SocketFlags.None);
            }
            catch (Exception ex)
            {
                throw new Exception("Send Failed! (" + ex.Message);
            }
        }

        /// <summary>
        /// Virtual so a subclass can require more links. Connect calls it, so an override also
        /// decides whether an existing socket is closed first.
        /// </summary>
        public virtual bool IsConnected()
        {
			if(m_Listener_MikeAutomation == null)
				return false;

            try
            {
                if (!m_Listener_MikeAutomation.Connected)
                    return false;
                // A readable socket with no data pending means the peer closed.
                return !((m_Listener_MikeAutomation.Poll(1, SelectMode.SelectRead)) && (m_Listener_MikeAutomation.Available == 0));
            }
            catch (SocketException)
            {	// if it's in this error it's no longer connected to the server
                return false;
            }
        }

        public virtual void Connect()
        {
            try
            {
				if(IsConnected() == true)
                {
                    m_Listener_MikeAutomation.Shutdown(SocketShutdown.Both);
                    Thread.Sleep(10);
                    m_Listener_MikeAutomation.Close();
                }
				
				m_Listener_MikeAutomation = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				// Only the first resolved address is tried.
				IPEndPoint ipEndPoint1 = new IPEndPoint(Dns.GetHostAddresses(m_IP)[0], m_nPort);
				m_Listener_MikeAutomation.Connect(ipEndPoint1); 

				// Setup WaitForData on this socket
				SetupRecieveCallback(m_Listener_MikeAutomation);
            }
            catch(Exception ex)
            {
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
		/// The next read is armed only after this chunk is handled. A zero-byte read or a thrown
		/// exception stops receiving without closing the socket.
		/// </summary>
		private void OnRecievedData(IAsyncResult ar)
		{
			try
			{
				if(m_Listener_MikeAutomation != null && m_Listener_MikeAutomation.Connected == true)
				{
					int nReadSize = m_Listener_MikeAutomation.EndReceive(ar);
					if(nReadSize > 0)
					{
						string str = Encoding.ASCII.GetString(m_DataBuffer_MikeAutomation, 0, nReadSize);

						lock(_currentCameraStateLock)
						{
							// One timestamp serves the whole chunk, so several unmutes in one read
							// share the same second.
							long? time = CurrentTimeAsTimetamp();
							// The device number is a single digit, 0 to 9, which lines up with the
							// slots of _becameActive. Any three-letter value other than UNM counts
							// as muted.
							foreach(Match m in Regex.Matches(str, @"< REP DEVICE (?<num>\d) FADER (?<value>[A-Z]{3}) >"))
							{
								int i = int.Parse(m.Groups["num"].Value);
								// A fader reported as "UNM" (unmuted) is an active microphone.
								bool active = m.Groups["value"].Value == "UNM";

								// Monitor locks are reentrant, so this inner lock on the same
								// object does not block.
								lock(_currentCameraStateLock)
								{
									if(active)
									{
										// A repeated UNM report restarts that slot's time.
										_becameActive[i] = time;
										_becameActive[0] = null;
									}
									else
									{
										_becameActive[i] = null;
										CheckForSilence();
									}
								}
							}
						}

						OnLog(str, MikeMessageType.Rx);
                        OnLog(string.Empty, MikeMessageType.RxEnd);

						// Setup next wait since they come in one at a time
						SetupRecieveCallback(m_Listener_MikeAutomation);
					}
				}
			}
			catch(Exception e)
			{
				OnLog("Mike automation parsing error: "+ e.Message, MikeMessageType.Error);
			}
        }

		/// <summary>
		/// Stamps slot 0 with the current second when slots 1 to 9 are all null, starting the wide
		/// shot's own wait. If slot 0 is already stamped, it is left alone, so the start of the
		/// silence is not pushed back.
		/// </summary>
		protected void CheckForSilence()
		{
			if(_becameActive[0] == null)
			{
				bool allInactive = true;
				for(int i = 1; i <= 9; ++i)
				{
					if(_becameActive[i] != null)
					{
						allInactive = false;
						break;
					}
				}

				if(allInactive)
					_becameActive[0] = CurrentTimeAsTimetamp();
				else
					_becameActive[0] = null;
			}
		}

		/// <summary>
		/// Seconds as a float: 2000 ms gives 2.0. Virtual so a subclass can give a channel its own
		/// wait.
		/// </summary>
		protected virtual float GetMinActiveTimeBeforeFocus(int i)
		{
			return _minActiveTimeBeforeFocus / 1000.0f;
		}

		/// <summary>
		/// Unix time in whole seconds, with the fraction truncated.
		/// </summary>
		protected long CurrentTimeAsTimetamp()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}

        /// <summary>
        /// Waits 500 ms, then raises Move with the Chairman preset; an abort during the wait is
        /// caught and raises nothing.
        /// </summary>
        private void choirtimer()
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
		
		private void SetupRecieveCallback(Socket sock)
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

		public virtual void Close()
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

		public bool MikeAutoOn { get => mikeAutoOn; set => mikeAutoOn = value; }
		public bool WideshotOn { get => wideshot; set => wideshot = value; }
		public int Wideshot { get => wide_m_nPreset; set => wide_m_nPreset = value; }
		public int Chairman { get => chair; set => chair = value; }

		public ShureMXA910(string address, int port, int waitTime = 2000)
		{
			// A waitTime of 0 means the 2000 ms default. The timer starts here, before any
			// Connect, and raises nothing until reports change the array.
			_minActiveTimeBeforeFocus = waitTime == 0 ? 2000 : waitTime;
			SetAddress(address, port);
			InitCheckForCameraChangeTimer();
		}

		/// <summary>
		/// Mutes fader 0 and, for a layout from 1 to 10, unmutes that fader in the same message; a
		/// null or out-of-range layout only mutes. It sends straight on the socket, so Connect must
		/// have succeeded first.
		/// </summary>
		public virtual void SetLayout(int? layoutNumber, int numberOfSeats)
		{
			string msg = "< set FADERVALUE REP fader 0 FADER MUT >";
			if(layoutNumber != null && layoutNumber > 0 && layoutNumber < 11)
				msg = "< set FADERVALUE REP fader 0 FADER MUT >< set FADERVALUE REP fader " + layoutNumber + " FADER UNM >";

			OnLog(msg, MikeMessageType.Tx);
			m_Listener_MikeAutomation.Send(Encoding.ASCII.GetBytes(msg));
		}
	}
}
