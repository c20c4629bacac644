/*
 * Controls several serial-port video switchers, chosen by switcherType, through one class. The
 * constructor sets the port to 9600 baud with no handshake. Open attaches a DataReceived handler
 * that frames incoming bytes into responseQueue, then opens the port. The Index and Index2 setters
 * write a command and then poll that queue for up to two seconds. Framing depends on the type:
 * Tieline queues single chars, ExtronMSW4VSRS queues byte arrays ending in 0x0A, and every other
 * type queues fixed 4-byte groups. Open must run before any setter, because writing to an unopened
 * SerialPort throws. Changing SwitcherType after Open also changes how replies are framed.
 */
using System;
using System.Collections;
using System.IO.Ports;


namespace Elrofen.Cameras.Serial.Switcher
{
    public class KramerSwitcher : ISwitcher
    {
		#region Event handling
		public event SwitchLogHandler Log;
		public event SwitchInputHandler InputChanged;
		/// <summary>
		/// Raises Log only when a handler is attached; otherwise the message is dropped.
		/// </summary>
		protected void OnLog(string message, LogMessageType type)
		{
			if(this.Log != null)
			{
				this.Log(message, type);
			}
		}
		#endregion

		#region Private vars
		int index = 1;
		int index2 = 1;
		bool working = true;
		switcherType st = switcherType.Tieline;
		#endregion

		/// <summary>
		/// The receive handler fills this queue on the port's event thread while a setter drains it
		/// on the caller's thread, which is why it is a synchronized wrapper. Every command except
		/// Tieline swaps in a fresh queue before writing, so replies left over from earlier
		/// commands are discarded.
		/// </summary>
		private Queue responseQueue = null;

		/// <summary>
		/// Holds the bytes of a reply that is still incomplete between DataReceived events, so a
		/// reply split across several events is still queued as one entry.
		/// </summary>
		private ArrayList inByteStore = new ArrayList(4);
		private SerialPort sp = new SerialPort();

		public KramerSwitcher(int com, switcherType switchertype)
		{
			st = switchertype;
			System.Console.WriteLine("Switch type " + st.ToString() + " - COM " + com.ToString());
			if(sp.IsOpen)
			{
				sp.Close();
			}

			sp.BaudRate = 9600;
			sp.Handshake = Handshake.None;
			sp.PortName = "COM" + com.ToString();
			if (responseQueue != null)
			{
				responseQueue = null;
			}
			responseQueue = Queue.Synchronized(new Queue());
		}

		public void Open(bool reconnect = false)
		{
			sp.DataReceived += new SerialDataReceivedEventHandler((object sender, SerialDataReceivedEventArgs e) =>
			{
				byte rx = 0;
				// Reads every byte currently buffered, because several replies can arrive before
				// one event is handled.
				while (sp.BytesToRead > 0)
				{
					rx = (byte)sp.ReadByte();
					if (st == switcherType.Tieline)
					{
						char ch = (char)rx;
						responseQueue.Enqueue(ch);
						System.Console.WriteLine("Tieline rx: " + ch.ToString());
						OnLog("Rx: " + ch.ToString(), LogMessageType.Rx);
					}
					else if (st == switcherType.ExtronMSW4VSRS)
					{
						// Variable length responses
						inByteStore.Add(rx);
						// A 0x0A byte closes an Extron reply; the stored bytes, including that
						// 0x0A, become one queue entry and the store restarts empty.
						if (rx == 0x0A)
						{
							byte[] inBytes = new byte[inByteStore.Count];
							Array.Copy(inByteStore.ToArray(), inBytes, inByteStore.Count);
							responseQueue.Enqueue(inBytes);
							System.Console.Write("Received response " + this.textBytes(inBytes));
							OnLog("Rx: " + this.textBytes(inBytes), LogMessageType.Rx);
							inByteStore = new ArrayList();
						}
					}
					else
					{
						// For all other types a reply is exactly four bytes: once three are
						// stored, the incoming byte completes it. For example, 0x41 0x83 0x80 0x81
						// arriving one byte at a time is queued as a single 4-byte array.
						if (inByteStore.Count == 3)
						{
							inByteStore.Add(rx);
							byte[] inBytes = new byte[4];
							Array.Copy(inByteStore.ToArray(), inBytes, 4);
							responseQueue.Enqueue(inBytes);
							System.Console.Write("Received response " + this.hexBytes(inBytes));
							inByteStore = new ArrayList(4);
						}
						else
						{
							inByteStore.Add(rx);
						}
					}
				}
			});
			// The handler is attached before the port opens, so it is in place when the first
			// bytes arrive.
			sp.Open();
		}
		public void Close()
		{
			// Close the serial port
			if (sp.IsOpen)
			{
				sp.Close();
			}
		}

		public switcherType SwitcherType
		{
			get { return st; }
			set { st = value; }
		}
		public bool Working
		{
			get { return working; }
			set { working = value; }
		}

		#region Private functions
		private string hexBytes(byte[] inBytes)
		{
			string hex = string.Empty;
			foreach (byte b in inBytes)
			{
				hex += " 0x" + b.ToString("X");
			}
			return hex;
		}
		private string textBytes(byte[] inBytes)
		{
			string text = string.Empty;
			foreach (byte b in inBytes)
			{
				text += ((char)b).ToString();
			}
			return text;
		}
		/// <summary>
		/// Arrays of different length never match; otherwise every position must hold the same
		/// byte.
		/// </summary>
		private bool compareByteArray(byte[] ba, byte[] check)
		{
			if (ba.Length != check.Length)
			{
				return false;
			}
			for (int i = 0; i < check.Length; i++)
			{
				if (ba[i] != check[i])
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		public int Index
		{
			get { return index; }
			set
			{
				// A switcherType with no case here, such as AvHSW10, makes the setter do nothing
				// and leaves index unchanged.
				switch (st)
				{
					case switcherType.Tieline:
						if (value < 1 || value > 8)
						{
							throw new Exception("Tieline Switcher: Invalid index: " + value.ToString() +
							   " Valid device indices are 1-8");
						}
						// For example, value 3 sends "13:P1\r". The first queued char decides the
						// outcome: 'T' sets index, 'X' or any other char throws, and no reply
						// within about two seconds also throws with index unchanged.
						sp.Write("1" + value.ToString() + ":P1\r");
						OnLog("Tx: 1" + value.ToString() + ":P1\r", LogMessageType.Tx);
						// Wait up to 2 seconds for the response
						for (int i = 0; i < 2000; i += 50)
						{
							if (responseQueue != null && responseQueue.Count > 0)
							{
								char ch = (char)responseQueue.Dequeue();
								switch (ch)
								{
									case 'T':
										index = value;
										return;
									case 'X':
										throw new Exception("Switch failed");
									default:
										throw new Exception("Unexpected response: " + ch.ToString() + ".");
								}
							}
							System.Threading.Thread.Sleep(50);
						}
						throw new Exception("Switch failed, response not received");

					case switcherType.Kramer:
						if (value < 1 || value > 8)
						{
							throw new Exception("Kramer Switcher: Invalid index: " + value.ToString() +
							   " Valid device indices are 1-8");
						}
						responseQueue = Queue.Synchronized(new Queue());
						// Switch output 1 of the selector to input 1 to output 1 of the switcher.
						byte[] b = new byte[] { 0x01, (byte)(0x80 + value), 0x80, 0x81 };
						// For value 3 this sends 0x01 0x83 0x80 0x81, and waitForResponse then
						// expects exactly 0x41 0x83 0x80 0x81 as the first reply.
						sp.Write(b, 0, b.Length);
						OnLog("Tx: " + hexBytes(b), LogMessageType.Tx);
						// b is overwritten after it has been sent: the expected echo is the
						// command with its first byte changed to 0x41.
						b[0] = 0x41;
						this.waitForResponse(b);
						index = value;
						break;

					case switcherType.Kramer401:
						if (value < 1 || value > 8)
						{
							throw new Exception("Kramer Switcher: Invalid index: " + value.ToString() +
							   " Valid device indices are 1-8");
						}
						// Not waiting for response for now.
						responseQueue = Queue.Synchronized(new Queue());
						// Switch output 1 of the selector to input 1 to output 1 of the switcher.
						byte[] d = new byte[] { 0x01, (byte)(0x80 + value), 0x80, 0x81 };
						// Sends the same command as the Kramer case, but index is set right after
						// the write without reading any reply.
						sp.Write(d, 0, d.Length);
						OnLog("Tx: " + hexBytes(d), LogMessageType.Tx);
						index = value;
						break;
					
					case switcherType.Kramer8x8:
						if (value < 1 || value > 8)
						{
							throw new Exception("Kramer Switcher: Invalid index: " + value.ToString() +
							   " Valid device indices are 1-8");
						}
						// Program out
						this.switchKramer(value, 1);
						// Preview out
						this.switchKramer(value, 3);
						// Aux out
						this.switchKramer(value, 4);
						// Reached only after all three switchKramer calls return, since each
						// throws on a wrong or missing echo. If one fails part way, the outputs
						// already switched stay switched while index keeps its old value.
						index = value;
						break;

					case switcherType.KramerPIP:
						if (value < 1 || value > 2)
						{
							throw new Exception("Kramer Switcher: Invalid index: " + value.ToString() +
							   " Valid device indices are 1-2");
						}
						// Switch input 1 or 2 to output 2
						this.switchKramerAV(value);
						// switchKramerAV throws on a wrong or missing reply, so index changes only
						// after a matching echo.
						index = value;
						break;

					case switcherType.ExtronMSW4VSRS:
						if (value < 1 || value > 4)
						{
							throw new Exception("Extron Switcher: Invalid index: " + value.ToString() +
							   " Valid device indices are 1-4");
						}

						// The command is the input digit followed by '!': value 2 sends "2!", and
						// the reply line must contain "Out2".
						char[] extrCmd = new char[] { (char)(0x30 + value), '!' };
						this.responseQueue = Queue.Synchronized(new Queue());
						sp.Write(extrCmd, 0, extrCmd.Length);
						this.waitForResponse("Out" + value.ToString());
						index = value;
						break;
				}
			}
		}

		/// <summary>
		/// Checks every 50 ms, for at most 40 checks. Only the first queued reply is examined: it
		/// must contain segment or the call throws at once. It casts entries to byte[], so it fits
		/// only the Extron framing.
		/// </summary>
		private void waitForResponse(string segment)
		{
			// Wait up to 2 seconds for the response
			for(int i=0; i<2000; i+= 50)
			{
				if(this.responseQueue != null && responseQueue.Count > 0)
				{
					byte[] response = (byte[])responseQueue.Dequeue();
					string sout = this.textBytes(response);
					if(sout.Contains(segment))
					{
						return;
					}
					else
					{
						throw new Exception("Invalid reply received: " + sout + ".");
					}
				}
				System.Threading.Thread.Sleep(50);
			}
			throw new Exception("Switch failed, response not received");
		}

		/// <summary>
		/// opt goes into the third byte: value 2 with opt 3 sends 0x01 0x82 0x83 0x81 and expects
		/// 0x41 0x82 0x83 0x81 back.
		/// </summary>
		private void switchKramer(int value, int opt)
		{
			responseQueue = Queue.Synchronized(new Queue());
			// Switch output 1 of the selector to input 1 to output 1 of the switcher.
			byte[] b = new byte[] { 0x01, (byte)(0x80 + value), (byte)(0x80 + opt), 0x81 };
			sp.Write(b, 0, b.Length);
			OnLog("Tx: " + hexBytes(b), LogMessageType.Tx);
			System.Console.WriteLine("Write request " + this.hexBytes(b));
			b[0] = 0x41;
			this.waitForResponse(b);
		}
		/// <summary>
		/// Uses a different first and last byte from switchKramer: value 1 sends 0x04 0x81 0x80
		/// 0x88 and expects 0x44 0x81 0x80 0x88.
		/// </summary>
		private void switchKramerAV(int value)
		{
			responseQueue = Queue.Synchronized(new Queue());
			// Switch output 1 of the selector to input 1 to output 1 of the switcher.
			byte[] b = new byte[] { 0x04, (byte)(0x80 + value), 0x80, 0x88 };
			sp.Write(b, 0, b.Length);
			OnLog("Tx: " + hexBytes(b), LogMessageType.Tx);
			System.Console.WriteLine("Write request " + this.hexBytes(b));
			b[0] = 0x44;
			this.waitForResponse(b);
		}


		public int Index2
		{
			get { return index2; }
			set
			{
				// Only Kramer8x8 has a second settable output; every other type throws even for a
				// value in range. Value 5 sends 0x01 0x85 0x82 0x81.
				if(st == switcherType.Kramer8x8)
				{
					if (value < 1 || value > 8)
					{
						throw new Exception("Kramer Switcher: Invalid index: " + value.ToString() +
						   " Valid device indices are 1-8");
					}
					responseQueue = Queue.Synchronized(new Queue());
					// Switch output 1 of the selector to input 1 to output 1 of the switcher.
					byte[] b = new byte[] { 0x01, (byte)(0x80 + value), 0x82, 0x81 };
					sp.Write(b, 0, b.Length);
					OnLog("Tx: " + hexBytes(b), LogMessageType.Tx);
					b[0] = 0x41;
					this.waitForResponse(b);
					index2 = value;
				}
				else
				{
					throw new Exception("Second output only used for Kramer 8X8 Switcher");
				}
			}
		}
		/// <summary>
		/// The byte-exact counterpart of the string overload: the first queued reply must equal
		/// check in both length and content, or the call throws.
		/// </summary>
		private void waitForResponse(byte[] check)
		{
			for (int i = 0; i < 2000; i += 50)
			{
				if (this.responseQueue != null && responseQueue.Count > 0)
				{
					byte[] response = (byte[])responseQueue.Dequeue();
					if (this.compareByteArray(response, check))
					{
						return;
					}
					else
					{
						throw new Exception("Invalid reply received: " + this.hexBytes(response) + ".");
					}
				}
				System.Threading.Thread.Sleep(50);
			}
			throw new Exception("Switch failed, response not received");
		}
		public int GetVideoHeight()
		{
			return 0;
		}

		public int GetVideoWidth()
		{
			return 0;
		}

		public void SetBlack(bool doit) { }

		#region unused
		public bool DSK1OnAir { set { } }
		public void UploadMedia(byte[] frameBuffer)
		{
			throw new NotSupportedException();
		}
		#endregion

	}
}
