/*
 * Turns text messages from a microphone system into camera moves. OnRxCharBeyer takes the receive
 * buffer so far. Once the buffer ends with a carriage return, it reads a seat number from a mic-on
 * or mic-off message and calls MikeOn or MikeOff. It returns what the caller should keep
 * buffering: the input while the line is incomplete, and empty afterwards. MikeOn moves straight
 * to the seat. MikeOff moves to the newest seat still open; if none is left and the wide shot is
 * on, it starts a thread that raises WideshotMove after 500 ms unless a new mic-on aborts it.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace Elrofen.Cameras.MikeAutomation
{

    public class Beyer
    {
		private int wideShot;
		private bool wideShotOn;
		/// <summary>
		/// Open seats in the order they first went on, each at most once. The last entry is the
		/// newest.
		/// </summary>
		private List<int> mikesOn = new List<int>();
		private bool newProtocol;
		private int currentSeat;
		private Thread waitForWideShotThread;
		public Beyer( bool newProtocol )
		{
			this.newProtocol = newProtocol;
		}

		public event LogHandler Log;

		public event MoveHandler Move;

		public event MoveHandler WideshotMove;

        public List<int> MikesOn
        {
            get { return mikesOn; }
            set { mikesOn = value; }
        }

        public int WideShot
        {
            get { return wideShot; }
            set { wideShot = value; }
        }

        public bool WideShotOn
        {
            get { return wideShotOn; }
            set { wideShotOn = value; }
        }

        protected void OnLog(string message, MikeMessageType type)
        {
            if (Log != null)
                Log(message, type);
        }

        protected void OnMove(int preset, string caption, bool saveCaption)
        {
            if (Move != null)
                Move(preset, caption, saveCaption);
        }

        protected void OnWideshotMove(int preset, string caption, bool saveCaption)
        {
            if (WideshotMove != null)
                WideshotMove(preset, caption, saveCaption);
        }


        void WaitForWideShot()
        {
            try
            {
                System.Threading.Thread.Sleep(500);
                OnWideshotMove(wideShot, string.Empty, false);
            }
            catch (ThreadAbortException)
            {
                Console.Write("Weiteraufrufen zur WideshotPosition abgebrochen.");
            }
        }

		public string OnRxCharBeyer( string _RxBuffer )
		{
			try
			{
				// Empty input makes this index throw. The catch below logs the error and returns
				// an empty buffer.
				if ( _RxBuffer[ _RxBuffer.Length - 1 ] == '\r' )
				{
					this.OnLog( string.Empty, MikeMessageType.RxEnd );
					if ( _RxBuffer.Trim().StartsWith( Resources.mik_on_request ) )
					{
						// Example: parameters 12,1,0 give seat 1*0x100+12 = 268 under the old
						// protocol and 12 under the new one. A mic-on line is used only when it
						// has exactly three parameters.
						string[] onParameters = _RxBuffer.Split( new char[] { '(' } )[ 1 ].Split( new char[] { ')' } )[ 0 ].Split( new char[] { ',' } );
						if ( onParameters.Length == 3 )
						{
							int seatOn = 0;
							if ( !this.newProtocol )
							{
								int lowPart = int.Parse( onParameters[ 0 ] );
								seatOn = (int.Parse( onParameters[ 1 ] )*0x100) + lowPart;
							}
							else
							{
								seatOn = int.Parse( onParameters[ 0 ] );
							}
							this.MikeOn( seatOn );
						}
					}
					else if ( _RxBuffer.Trim().StartsWith( Resources.mik_off_request ) )
					{
						// No parameter count is checked here. Under the old protocol, fewer than
						// two parameters throw and are caught below.
						string[] offParameters = _RxBuffer.Split( new char[] { '(' } )[ 1 ].Split( new char[] { ')' } )[ 0 ].Split( new char[] { ',' } );
						int seatOff = 0;
						if ( !this.newProtocol )
						{
							int lowPart = int.Parse( offParameters[ 0 ] );
							seatOff = (int.Parse( offParameters[ 1 ] )*0x100) + lowPart;
						}
						else
						{
							seatOff = int.Parse( offParameters[ 0 ] );
						}
						this.MikeOff( seatOff );
					}
					// A complete line is dropped once it has been read, including a line that is
					// neither message.
					_RxBuffer = string.Empty;
				}
			}
			catch ( Exception exception )
			{
				this.OnLog( "FEHLER: " + exception, MikeMessageType.Error );
				Console.WriteLine( exception.ToString() );
				_RxBuffer = string.Empty;
			}
			return _RxBuffer;
		}

		/// <summary>
		/// A seat's microphone went on: the camera moves to it.
		/// </summary>
		public void MikeOn( int seatOn )
		{
			// Aborting first means that a seat going on within the 500 ms cancels the return to
			// the wide shot.
			if ( (this.waitForWideShotThread != null) && this.waitForWideShotThread.IsAlive )
			{
				this.waitForWideShotThread.Abort();
			}
			bool alreadyOn = false;
			foreach ( int seat in this.mikesOn )
			{
				if ( seat == seatOn )
				{
					alreadyOn = true;
					break;
				}
			}
			// A seat already open is not added again, but the move is still raised.
			if ( !(alreadyOn) )
			{
				this.mikesOn.Add( seatOn );
			}
			this.OnMove( seatOn, string.Empty, false );
			this.currentSeat = seatOn;
		}

		/// <summary>
		/// A seat's microphone went off: the camera moves to the newest open one, or to the wide
		/// shot when none is left.
		/// </summary>
		public void MikeOff( int seatOff )
		{
			bool found = false;
			int position = 0;
			foreach ( int seat in this.mikesOn )
			{
				if ( seat == seatOff )
				{
					found = true;
					break;
				}
				position++;
			}
			// An off-message for a seat not in the list changes nothing and raises no move.
			if ( found )
			{
				this.mikesOn.RemoveAt( position );
				if ( this.mikesOn.Count == 0 )
				{
					if ( this.wideShotOn )
					{
						if ( (this.waitForWideShotThread != null) && this.waitForWideShotThread.IsAlive )
						{
							this.waitForWideShotThread.Abort();
						}
						this.waitForWideShotThread = new Thread( new ThreadStart( this.WaitForWideShot ) );
						this.waitForWideShotThread.Start();
					}
				}
				else
				{
					if ( (this.waitForWideShotThread != null) && this.waitForWideShotThread.IsAlive )
					{
						this.waitForWideShotThread.Abort();
					}
					// Example: seats 3, 8 and 5 went on in that order. When 5 goes off, the camera
					// moves to 8.
					int lastSeat = this.mikesOn[ this.mikesOn.Count - 1 ];
					this.OnMove( lastSeat, string.Empty, false );
					this.currentSeat = lastSeat;
				}
			}
		}
	}
}
