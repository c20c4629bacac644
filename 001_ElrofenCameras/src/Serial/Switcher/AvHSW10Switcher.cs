/*
 * Drives a network video switcher over TCP. Each input change opens a new connection to the given
 * address on port 62000, writes one 12-byte command from getCmd, and disposes the connection. The
 * constructor sends input 1 synchronously, so a connection failure shows up as an exception when
 * the object is built. The Index setter sends from a background task and reports failures only
 * through the Log event. Open, Close, SetBlack and the video-size members do no work here.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.IO.Ports;


namespace Elrofen.Cameras.Serial.Switcher
{
	public class AvHSW10Switcher : ISwitcher
	{
		#region Event handling
		public event SwitchLogHandler Log;
		public event SwitchInputHandler InputChanged;
		/// <summary>
		/// Raises Log only when a handler is attached; with no subscriber the message is dropped.
		/// </summary>
		protected void OnLog(string message, LogMessageType type)
		{
			if (this.Log != null)
			{
				this.Log(message, type);
			}
		}
		#endregion

		#region Private vars
		/// <summary>
		/// Last input whose command was written without error; it starts at 1 to match the input
		/// the constructor selects.
		/// </summary>
		int index = 1;
		int index2 = 1;
		bool working = true;
		switcherType st = switcherType.AvHSW10;
		string avip = null;
		int avport= 62000;
		#endregion

		public AvHSW10Switcher(string address)
		{
			avip = address;
			System.Console.WriteLine("Switch type " + st.ToString() + " - IP " + avip + " Port " + avport.ToString());
			try
			{
				using (TcpClient avClient = new TcpClient())
				{
					avClient.Connect(avip, avport); // Default port
					using (NetworkStream serverStream = avClient.GetStream())
					{
						// Selecting input 1 here keeps the device in step with the initial value
						// of index.
						byte[] outStream = this.getCmd(1);
						serverStream.Write(outStream, 0, outStream.Length);
						index = 1;
					}
				}
			}
			catch (Exception ex)
			{
				// Any socket failure becomes one plain Exception that carries only the underlying
				// message text.
				throw new Exception("Unable to connect to HDMI switcher: " + ex.Message);
			}
		}

		public void Open(bool reconnect = false) { }
		public void Close() { }

		#region Private functions
		/// <summary>
		/// Builds a fixed 12-byte command whose only varying bytes are the input number's two
		/// decimal digits, so input 3 gives 0x30 0x33 and input 10 gives 0x31 0x30.
		/// </summary>
		private byte[] getCmd(int input)
		{
			return new byte[] { 0x02, 0x53, 0x42, 0x55, 0x53, 0x3A, 0x30, 0x31, 0x3A, ((byte)(0x30 + input / 10)), ((byte)(0x30 + input % 10)), 0x03 };
		}
		#endregion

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
		public int Index
		{
			get { return index; }
			set
			{
				// The range check runs before the task starts, so an out-of-range value throws to
				// the caller and nothing is sent.
				if (value  < 1 || value > 10)
				{
					throw new Exception("HDMI Switcher: Invalid index: " + value.ToString() +
					   " Valid camera indices are 1-10");
				}
				// Wrapping this in a task to mitigate locking issues.
				Task.Run(async () =>
				{
					try
					{
						using (TcpClient avClient = new TcpClient())
						{
							await avClient.ConnectAsync(avip, avport); // Default port
							using (NetworkStream serverStream = avClient.GetStream())
							{
								byte[] outStream = getCmd(value);
								await serverStream.WriteAsync(outStream, 0, outStream.Length);
								// index changes only after the write succeeds, and the setter
								// returns before that, so reading Index right after setting it can
								// still give the previous input.
								index = value;
							}
						}
					}
					catch (Exception ex)
					{
						// Errors inside the task cannot reach the setter's caller, so they are
						// reported through Log instead.
						OnLog("Change input error: " + ex.Message, LogMessageType.RxError);
					}
				});
			}
		}
		public int Index2
		{
			get { return index2; }
			set
			{
				if (value < 1 || value > 10)
				{
					throw new Exception("HDMI Switcher: Invalid index: " + value.ToString() +
					   " Valid camera indices are 1-10");
				}				
				// Index2 only stores the value; nothing is sent to the device.
				index2 = value;
			}
		}

		public int GetVideoHeight()
		{
			return 0;
		}

		public int GetVideoWidth()
		{
			return 0;
		}

		public void SetBlack(bool doit) {}
		#region unused
		public bool DSK1OnAir { set { } }
		public void UploadMedia(byte[] frameBuffer)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
