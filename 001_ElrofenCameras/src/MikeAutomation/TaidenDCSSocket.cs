/*
 * Talks to a conference system over TCP in binary frames. A frame naming a non-zero preset becomes
 * a Move event, and preset zero becomes a WideshotMove after 500 ms. Connect opens the socket,
 * arms an asynchronous read, sends a fixed start frame and starts a 2 s timer; the timer resends
 * another fixed frame while the link is up and reconnects while it is down. Each read is split
 * into frames at the two-byte marker, and the last piece is kept for a following read that does
 * not begin with the marker.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Elrofen.Cameras.MikeAutomation
{
	public class SocketPacket
	{
		public System.Net.Sockets.Socket m_currentSocket;
		public byte[] dataBuffer = new byte[4000];
		public int index = 0;
	}

	public class TaidenDCSSocket : IMikeAutomation
	{
		#region IMikeAutomation Members
		private Socket clientSocket;
		private string address = "192.168.1.246";
		private int port = 6070;
		/// <summary>
		/// Reused by every read; each callback copies out only the iRx bytes it received.
		/// </summary>
		private byte[] byteData = new byte[2048];
		private int wideshotId;
		private int chairmanId;
		/// <summary>
		/// The pending delayed wideshot; a non-zero preset that arrives during its 500 ms wait
		/// aborts it, so no wideshot move follows.
		/// </summary>
		private Thread preserveWidehotThread;
		private bool _microOn = true;
		private bool _wideshotOn = false;
		private List<int> activeChannels = new List<int>(); // now it is empty 
		public event LogHandler Log;
		public event MoveHandler Move;
		public event MoveHandler WideshotMove;
		private bool _withPresetNames;

		/// <summary>
		/// Starts empty, so the first read is used just as it was received.
		/// </summary>
		byte[] leftover = new byte[0];
		private System.Timers.Timer timer;
		public TaidenDCSSocket(string address, int port, bool withNames)
		{
			this.address = address;
			this.port = port;
			_withPresetNames = withNames;
			// The timer is only created here; Connect starts it.
			timer = new System.Timers.Timer();
			timer.Interval = 1000 * 2;
			timer.Elapsed += timerTick;
		}

		/// <summary>
		/// While the link is up, a send failure is written to the console rather than raised.
		/// </summary>
		private void timerTick(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (IsConnected())
			{
				try
				{
					List<byte> all = new List<byte>();
					all.AddRange(new byte[] { 0x64, 0x74, 0x08, 0x00, 0x00, 0x00, 0x86, 0x00 });

					Send(all.ToArray());

				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.ToString());
				}
			}
			else if (Monitor.TryEnter(timer))
			{
				// A connect that outlasts the 2 s interval is not joined by another from the next tick.
				try
				{
					Connect();
				}
				catch (Exception exc)
				{
					OnLog("Chyba ping: " + exc.Message, MikeMessageType.Error);
				}
				finally
				{
					Monitor.Exit(timer);
				}
			}
		}
		/// <summary>
		/// Reconnects first when the link looks down and rethrows a failed connect. The frame is
		/// logged as hex, e.g. 0x0A,0xFF as "0A-FF".
		/// </summary>
		private void Send(byte[] Data)
		{
			if (!IsConnected())
			{
				try
				{
					Connect();
				}
				catch (Exception e)
				{
					throw new Exception("Chyba při pokusu o připojení: " + e.Message);
				}
			}
			try
			{
				OnLog(BitConverter.ToString(Data), MikeMessageType.Tx);

				clientSocket.Send(Data, Data.Length, SocketFlags.None);
			}
			catch (Exception e)
			{
				throw new Exception("Chyba při posílání dat: " + e.Message);
			}
		}



		/// <summary>
		/// False when there is no socket, when the peer has closed (readable with nothing waiting),
		/// or on a SocketException.
		/// </summary>
		public bool IsConnected()
		{
			if (clientSocket == null)
			{
				return false;
			}

			try
			{
				if (!clientSocket.Connected)
				{
					return false;
				}
				return !clientSocket.Poll(1, SelectMode.SelectRead) ||
					clientSocket.Available != 0;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		public void Connect()
		{

			try
			{
				if (IsConnected())
				{
					clientSocket.Shutdown(SocketShutdown.Both);
					System.Threading.Thread.Sleep(10);
					clientSocket.Close();

				}
				clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

				System.Net.IPAddress ip = System.Net.Dns.GetHostAddresses(address)[0];
				System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(ip, port);
				clientSocket.Connect(endPoint);

				// Reading is armed before the start frame goes out, so its reply is not missed.
				SetupRecieveCallback(clientSocket);

				List<byte> all = new List<byte>();
				all.AddRange(new byte[] { 0x64, 0x74, 0x08, 0x00, 0x00, 0x00, 0x80, 0x00 });

				Send(all.ToArray());

				timer.Start();

			}
			catch (Exception e)
			{
				throw new Exception("Při připojování došlo k chybě: " + e.Message);
			}
		}

		protected void OnLog(string message, MikeMessageType type)
		{
			if (Log != null)
			{
				Log(message, type);
			}
		}

		protected void OnMove(int preset, string caption, bool saveCaption)
		{
			if (Move != null)
			{
				Move(preset, caption, saveCaption);
			}
		}

		protected void OnWideshotMove(int preset, string caption, bool saveCaption)
		{
			if (WideshotMove != null)
			{
				WideshotMove(preset, caption, saveCaption);
			}
		}

		/// <summary>
		/// Returns false as soon as the pattern would run past the end of input.
		/// </summary>
		public bool isMatch(byte[] pattern, byte[] input, int pos)
		{
			for (int i = 0; i < pattern.Length; i++)
			{
				if (pos + i >= input.Length || pattern[i] != input[pos + i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Cuts input before each occurrence of pattern, so every piece after the first begins with
		/// it. Trace: pattern 64 74 over 64 74 AA 64 74 BB gives an empty piece, then 64 74 AA and
		/// 64 74 BB. With no match, the whole input is the only piece.
		/// </summary>
		public List<byte[]> split(byte[] pattern, byte[] input)
		{
			List<byte[]> pieces = new List<byte[]>();
			int lastMatch = 0;

			for (int i = 0; i < input.Length; i++)
			{
				if (isMatch(pattern, input, i))
				{
					byte[] b = new byte[i - lastMatch];
					System.Array.Copy(input, lastMatch, b, 0, i - lastMatch);
					pieces.Add(b);
					lastMatch = i;
					i = lastMatch;
				}
			}
			byte[] last = new byte[input.Length - lastMatch];
			System.Array.Copy(input, lastMatch, last, 0, input.Length - lastMatch);
			pieces.Add(last);
			return pieces;
		}

		public void OnRecievedData(IAsyncResult ar)
		{
			//Check how much bytes are recieved and call EndRecieve to finalize handshake
			try
			{
				// A read that completes after Close finds the socket disconnected and stops
				// without re-arming.
				if (clientSocket != null && clientSocket.Connected)
				{
					int iRx = clientSocket.EndReceive(ar);

					if (iRx > 0)
					{

						byte[] res = new byte[iRx];


						//Copy the recieved data into new buffer , to avoid null bytes

						System.Array.Copy(byteData, 0, res, 0, iRx);


						OnLog(BitConverter.ToString(res), MikeMessageType.Rx);
						OnLog(string.Empty, MikeMessageType.RxEnd);
						// A read that begins with the marker starts fresh; any other read is
						// appended to the previous read's last piece, which rejoins a frame cut
						// between reads.
						if (res.Length >= 2 && res[0] == 0x64 && res[1] == 0x74) // message start
						{
							// OK
						}
						else
						{
							byte[] result = new byte[res.Length + leftover.Length];

							leftover.CopyTo(result, 0);
							res.CopyTo(result, leftover.Length);
							res = result;

						}

						foreach (byte[] b in split(new byte[] { 0x64, 0x74 }, res))
						{
							// Only frames longer than 80 bytes with id 0x85 are handled; a
							// name shorter than 80 bytes is copied as far as the frame goes.
							if (b.Length > 80
								  && b[0] == 0x64
								  && b[1] == 0x74
								  && b[6] == 0x85 // message id
								  )
							{
								// The two bytes are read in machine byte order; on little-endian
								// hardware 0x03,0x00 gives preset 3.
								int preset = BitConverter.ToUInt16(new byte[] {b[8], b[9] }, 0);

								if (preset != 0)
								{
									if (preserveWidehotThread != null && preserveWidehotThread.IsAlive)
									{
										preserveWidehotThread.Abort();
									}
									if (_withPresetNames)
									{
										byte[] nameBytes = new byte[80];
										System.Array.Copy(b, 10, nameBytes, 0, Math.Min(80, b.Length - 10));
										// Encoding.Unicode decodes UTF-16 little-endian, and
										// TrimEnd removes the NUL padding.
										string caption = System.Text.Encoding.Unicode.GetString(nameBytes).TrimEnd(new char[1]);

										OnMove(preset, caption, true);
									}
									else
									{
										OnMove(preset, String.Empty, false);

									}
								}
								else
								{
									// When WideshotOn is off, preset 0 does nothing.
									if (_wideshotOn)
									{
										preserveWidehotThread = new Thread(delegate()
										{
											try
											{
												System.Threading.Thread.Sleep(500);

												OnWideshotMove(wideshotId, String.Empty, false);
											}
											catch (ThreadAbortException)
											{
												Console.Write("Preserve Wideshot thread aborted ");
											}
											return;
										});
										preserveWidehotThread.Start();
									}
								}

							}
							// Every piece overwrites leftover, so after the loop it holds this
							// read's last piece, whether or not that piece was handled.
							leftover = b;

						}
						// Only a non-empty read re-arms; a zero-byte read closes the socket, and
						// the next 2 s tick reconnects.
						SetupRecieveCallback(clientSocket);
					}
					else
					{
						Console.WriteLine("Disconnected:{0}", clientSocket.RemoteEndPoint);
						clientSocket.Shutdown(SocketShutdown.Both);
						clientSocket.Close();
					}
				}
			}
			catch (Exception exception)
			{
				OnLog("TaidenDCSSocket OnRecievedData Chyba při editování: " + exception.Message, MikeMessageType.Error);
				// A fault in a frame or a Move handler does not end reading on the live link.
				if (ar.AsyncState == clientSocket && IsConnected())
				{
					SetupRecieveCallback(clientSocket);
				}
			}
		}
		public void SetupRecieveCallback(Socket sock)
		{
			try
			{

				AsyncCallback aCallback = new AsyncCallback(OnRecievedData);
				sock.BeginReceive(byteData, 0, byteData.Length, SocketFlags.None,
				   aCallback, sock);
			}
			catch (Exception ex)
			{
				// A failed BeginReceive is only logged; reading stays stopped until a Connect arms
				// it again.
				OnLog("Chyba čtení:" + ex.Message, MikeMessageType.Error);
			}
		}
		public void Close()
		{
			timer.Stop(); // or the 2 s timer reconnects
			if ((clientSocket != null) && clientSocket.Connected)
			{
				clientSocket.Shutdown(SocketShutdown.Both);
				clientSocket.Close();
			}
		}

		public bool MikeAutoOn
		{
			get
			{
				return _microOn;
			}
			set
			{
				_microOn = value;
			}
		}

		public bool WideshotOn
		{
			get
			{
				return _wideshotOn;
			}
			set
			{
				_wideshotOn = value;
			}
		}

		public int Wideshot
		{
			get
			{
				return wideshotId;
			}
			set
			{
				wideshotId = value;
			}
		}

		public int Chairman
		{
			get
			{
				return chairmanId;
			}
			set
			{
				chairmanId = value;
			}
		}

		public void SendGetMessage()
		{
		}
		public void refreshSpeakers()
		{
		}
		#endregion
	}
}
