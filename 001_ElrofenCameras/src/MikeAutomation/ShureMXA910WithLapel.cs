/*
 * Adds a second TCP link that streams audio meter levels, and uses one meter channel, a lapel
 * mike, to drive slot 9 of the shared _becameActive array. SetLayout opens that link only for
 * layout 1 and closes it otherwise. ConnectLapel sends a request carrying the sample interval, and
 * each reply feeds a 20-sample ring buffer whose mean decides whether the lapel is speaking. The
 * start and end of speech stamp or clear slot 9 under the base lock, and the base timer then
 * switches cameras as it does for any other mike.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace Elrofen.Cameras.MikeAutomation
{
	public class ShureMXA910WithLapel : ShureMXA910
	{
		private Socket m_Listener_LapelDetect;
		private int[] latestRecordings;
		private int latestRecordingSample;
		private bool lapelRequested = false;
		private byte[] m_DataBuffer_LapelDetect = new byte[256];
		/// <summary>
		/// Private to this class and separate from the base's address fields, so they hold only the
		/// lapel endpoint.
		/// </summary>
		private string m_IP = "127.0.0.1";
		private int m_nPort = 2202;

		/// <summary>
		/// Together with latestRecordingsCount these give a 2 s averaging window: 20 samples at 100
		/// ms.
		/// </summary>
		private int timeIntervalMS = 100;
		private int latestRecordingsCount = 20;
		private int minimumSignalStrengthForSpeech = 10;
		private float lapelMinActiveSeconds = 2;
		private bool lapelActiveImmediately = true;
		private bool muteOthersWhenLapelSpeaks = true;

		/// <summary>
		/// Meter channel treated as the lapel; reports for other channels are ignored.
		/// </summary>
		private int lapelChannel = 1;

		public ShureMXA910WithLapel(string address, int port, string lapelAddress, int lapelPort) : base(address, port)
		{
			SetLapelAddress(lapelAddress, lapelPort);
			latestRecordings = new int[latestRecordingsCount];
		}

		public void SetLapelAddress(string address, int port)
		{
			m_IP = address;
			m_nPort = port;
		}

		public override bool IsConnected()
		{
			if(m_Listener_LapelDetect == null)
				return false;

			try
			{
				if(!m_Listener_LapelDetect.Connected)
					return false;
				// True only when both the lapel link and the base link are up.
				return !((m_Listener_LapelDetect.Poll(1, SelectMode.SelectRead)) && (m_Listener_LapelDetect.Available == 0)) && base.IsConnected();
			}
			catch(SocketException)
			{   // if it's in this error it's no longer connected to the server
				return false;
			}
		}

		public override void Connect()
		{
			// The lapel link goes first. base.Connect then calls this class's IsConnected, which
			// also checks the base socket.
			ConnectLapel();
			base.Connect();
		}

		public void ConnectLapel()
		{
			try
			{
				// The lapel link alone decides: IsConnected() is also false while the base link is down.
				if((m_Listener_LapelDetect != null) && (m_Listener_LapelDetect.Connected))
				{
					m_Listener_LapelDetect.Shutdown(SocketShutdown.Both);
					Thread.Sleep(10);
					m_Listener_LapelDetect.Close();
				}

				m_Listener_LapelDetect = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				IPEndPoint ipEndPoint1 = new IPEndPoint(Dns.GetHostAddresses(m_IP)[0], m_nPort);
				m_Listener_LapelDetect.Connect(ipEndPoint1);

				// Setup WaitForData on this socket
				SetupRecieveCallbackLapel(m_Listener_LapelDetect);
				// Sent right after the receive is armed, so a read is already waiting for the
				// first reply.
				m_Listener_LapelDetect.Send(Encoding.ASCII.GetBytes("< GET " + timeIntervalMS.ToString() + " METER 3 31 >"));
			}
			catch(Exception ex)
			{
				throw new Exception("Connect failed! (" + ex.Message);
			}
		}

		/// <summary>
		/// While lapelRequested is false, the callback returns without ending or re-arming the
		/// read, so receiving stops.
		/// </summary>
		private void OnRecievedLapelData(IAsyncResult ar)
		{
			if(lapelRequested)
			{
				try
				{
					if(m_Listener_LapelDetect != null && m_Listener_LapelDetect.Connected == true)
					{
						int nReadSize = m_Listener_LapelDetect.EndReceive(ar);
						if(nReadSize > 0)
						{
							string str = Encoding.ASCII.GetString(m_DataBuffer_LapelDetect, 0, nReadSize);

							lock(_currentCameraStateLock)
							{
								float sum;

								foreach(Match m in Regex.Matches(str, @"< REP METER (?<num>\d{1,2}) (?<value>\d{1,2}) >"))
								{
									int num = int.Parse(m.Groups["num"].Value);
									int value = int.Parse(m.Groups["value"].Value);


									// Only look at match for lapel
									if(num == lapelChannel)
									{
										// Ring buffer of the latest values, starting at zeros. One
										// reading of 99 averages 4.95 and is not speech, while
										// three readings of 70 give 210 / 20 = 10.5, above the
										// threshold of 10.
										latestRecordings[latestRecordingSample] = value;

										latestRecordingSample = (latestRecordingSample + 1) % latestRecordingsCount;
										sum = 0;
										for(int s = 0; s < latestRecordingsCount; ++s)
											sum += latestRecordings[s];
										sum /= latestRecordingsCount;
										bool speaking = sum > minimumSignalStrengthForSpeech;
										// Acts only on a change between speaking and silent, so
										// steady speech does not restart slot 9's time.
										if(_becameActive[9] != null && speaking == false || _becameActive[9] == null && speaking == true)
										{
											// A stamp of 0 is older than any real stamp, so on the
											// next timer tick slot 9 passes its minimum time and
											// wins the older-than comparison.
											if(speaking == true)
											{
												// Mark lapel active at once
												if(lapelActiveImmediately)
													_becameActive[9] = 0;
												else
													_becameActive[9] = CurrentTimeAsTimetamp() - latestRecordingsCount * timeIntervalMS / 1000;

												// Mute all other mikes when speaker started talking
												if(muteOthersWhenLapelSpeaks)
												{
													// Clears slots 0 to 8, the wide slot included, so
													// only the lapel remains active.
													for(int s = 0; s < 9; ++s)
														_becameActive[s] = null;
												}
											}
											else
											{
												// Clearing slot 9 may leave every mike silent, in
												// which case CheckForSilence stamps the wide slot.
												_becameActive[9] = null;
												CheckForSilence();
											}

										}
									}
								}
							}

							OnLog(str, MikeMessageType.Rx);
							OnLog(string.Empty, MikeMessageType.RxEnd);
							
							// Setup next wait since they come in one at a time
							SetupRecieveCallbackLapel(m_Listener_LapelDetect);
						}
					}
				}
				catch(Exception e)
				{
					OnLog("Mike automation parsing error: " + e.Message, MikeMessageType.Error);
				}
			}
		}

		/// <summary>
		/// Slot 9 uses lapelMinActiveSeconds, 2 seconds, instead of the base wait.
		/// </summary>
		protected override float GetMinActiveTimeBeforeFocus(int i)
		{
			// Can have longer wait for lapel to avoid jumping around
			if(i == 9)
				return lapelMinActiveSeconds;
			return base.GetMinActiveTimeBeforeFocus(i);
		}

		private void SetupRecieveCallbackLapel(Socket sock)
		{
			try
			{
				AsyncCallback recieveData = new AsyncCallback(OnRecievedLapelData);
				sock.BeginReceive(m_DataBuffer_LapelDetect, 0, m_DataBuffer_LapelDetect.Length, SocketFlags.None, recieveData, sock);
			}
			catch(Exception e)
			{
				OnLog("Mike automation setup receive callback failed! " + e.Message, MikeMessageType.Error);
			}
		}

		public override void Close()
		{
			// Closes the lapel link first, then the base link.
			CloseLapel();
			base.Close();
		}

		public void CloseLapel()
		{
			if((m_Listener_LapelDetect != null) && (m_Listener_LapelDetect.Connected))
			{
				m_Listener_LapelDetect.Shutdown(SocketShutdown.Both);
				m_Listener_LapelDetect.Close();
			}
		}

		/// <summary>
		/// lapelRequested is set before ConnectLapel, so the first lapel reply is processed. Only
		/// the transitions into and out of layout 1 open or close the link, and the base then sends
		/// the fader command.
		/// </summary>
		public override void SetLayout(int? layoutNumber, int numberOfSeats)
		{
			bool requested = lapelRequested;
			lapelRequested = layoutNumber == 1;
			if(lapelRequested && !requested)
				ConnectLapel();
			else if(!lapelRequested && requested)
				CloseLapel();

			base.SetLayout(layoutNumber, numberOfSeats);
		}
	}
}
