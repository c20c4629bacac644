/*
 * Wraps a serial port set to 9600 baud, no parity, one stop bit and no handshake, and turns its
 * byte stream into VISCA reply frames. The DataReceived handler runs on a thread of the port's
 * own. It gathers bytes into a partial frame until a 0xFF closes it, then appends the finished
 * frame to a queue locked on its SyncRoot. read and readSpecific poll that queue every 50 ms until
 * a frame turns up or the timeout runs out. Open must come before Write, and clearBuffers empties
 * both the queue and the partial frame.
 */
using System;
using System.Collections;
using System.Linq;




namespace Elrofen.Cameras.Serial.ViscaDriver
{
    public class ViscaOverSerialConnection
    {
        /// <summary>
        /// Reply wait in milliseconds; the read loops count it off in 50 ms polls, so 5000 gives
        /// 100 polls.
        /// </summary>
        private int timeout = 5000;
        
        private System.IO.Ports.SerialPort serialPort = new System.IO.Ports.SerialPort();

        /// <summary>
        /// Complete frames, oldest first, each a byte[] ending in 0xFF; shared between the receive
        /// handler and the reading thread.
        /// </summary>
        private ArrayList lvResults;
        /// <summary>
        /// Bytes of the frame still being received; replaced with a new list once that frame is
        /// queued.
        /// </summary>
        private ArrayList resultByte;


        public ViscaOverSerialConnection(int com, int timeout)
        {
            serialPort.PortName = "COM" + com.ToString();
            this.timeout = timeout;
            System.Console.WriteLine("Setting COM=" + com.ToString());
            serialPort.BaudRate = 9600;
            serialPort.Handshake = System.IO.Ports.Handshake.None;
            serialPort.Parity = System.IO.Ports.Parity.None;
            serialPort.StopBits = System.IO.Ports.StopBits.One;
            lvResults = new ArrayList();
            resultByte = new ArrayList(16);
            serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(delegate(Object s, System.IO.Ports.SerialDataReceivedEventArgs a)
            {
                //data received on serial port so grab it and put it into a viscaResult
                byte tdata = 0;
                // All buffered bytes are drained in one pass, so one event may close several
                // frames or leave one partly built for the next event.
                while (serialPort.BytesToRead>0)
                {
                    tdata = (byte)serialPort.ReadByte();
                    System.Console.Write(tdata.ToString("X2") + " ");
                    if (tdata == 0xFF)
                    {
                        resultByte.Add(tdata);
                        // The frame is copied out to a byte[] that includes its 0xFF, so each
                        // queued entry is a finished array of its own.
                        byte[] tres = new byte[resultByte.Count];
                        Array.Copy(resultByte.ToArray(), tres, resultByte.Count);
                        // The queue is shared with the reading thread, so both sides take SyncRoot.
                        lock (lvResults.SyncRoot)
                        {
                            lvResults.Add(tres);
                        }
                        resultByte = new ArrayList(16);
                        System.Console.Write(System.Environment.NewLine);
                    }
                    else
                        resultByte.Add(tdata);
                }
                
            }
            );
            serialPort.PinChanged += new System.IO.Ports.SerialPinChangedEventHandler(delegate(Object s, System.IO.Ports.SerialPinChangedEventArgs a)
            {
                System.Console.WriteLine(a.EventType);
            }
            );
            serialPort.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(delegate(Object s, System.IO.Ports.SerialErrorReceivedEventArgs a)
            {
                // Line errors are only reported through Log, and only when something is
                // subscribed; the partial frame is kept.
                if (Log!=null) this.Log("Viscaconnection Error: " + a.EventType.ToString(), LogMessageType.RxError);
            }
            );
        }
        public delegate void LogHandler(string message, LogMessageType type);
        public event LogHandler Log;
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
        public void Open()
        {
            serialPort.Open();
        }
        public void Close()
        {
            serialPort.Close();
        }
        /// <summary>
        /// The frame is echoed to the console in hex and written whole; the returned count is
        /// always the array's length.
        /// </summary>
        public int Write(byte[] WriteBytes)
        {
            System.Console.Write("out: ");
            for (int i = 0; i < WriteBytes.Length; i++)
                System.Console.Write(" " + WriteBytes[i].ToString("X2"));
            serialPort.Write(WriteBytes, 0, WriteBytes.Length);
            return WriteBytes.Length;

        }
        /// <summary>
        /// Any frame or partial frame still held is dropped before the next command; the frame
        /// queue is cleared in place so that its SyncRoot stays the same.
        /// </summary>
        public void clearBuffers()
        {
            lock (lvResults.SyncRoot)
            {
                lvResults.Clear();
            }
            resultByte = new ArrayList(16);
        }
        public byte[] read()
        {
            // Each pass takes the oldest frame whatever its address; with a timeout of 0 or less
            // the loop never runs and the timeout exception comes at once.
            for (int i=0;i<timeout;i+=50)
            {
                //then loop around waiting until we have a result or a timeout
                lock (lvResults.SyncRoot)
                {
                    if (lvResults != null && lvResults.Count > 0)
                    {
                        byte[] resBA = (byte[])lvResults[0];
                        lvResults.RemoveAt(0);
                        return resBA;
                    }
                }
                System.Threading.Thread.Sleep(50);
            }
            //not good - port must have hung
            throw new Exception("Camera response timeout");
        }

        /// <summary>
        /// Works like read, but returns the oldest frame whose first byte equals firstbyte and
        /// leaves the other frames queued in order.
        /// </summary>
        public byte[] readSpecific(byte firstbyte)
        {
            for (int i = 0; i < timeout; i += 50)
            {
                //then loop around waiting until we have a result or a timeout
                lock (lvResults.SyncRoot)
                {
                    if (lvResults != null && lvResults.Count > 0)
                    {
                        int c=0;
                        foreach (byte[] resBA in lvResults)
                        {
                            if (firstbyte == resBA[0])
                            {
                                // The frame is removed and returned at once, so the foreach never
                                // goes on after the list has changed.
                                lvResults.RemoveAt(c);
                                return resBA;
                            }
                            c++;
                        }
                        
                    }
                }
                System.Threading.Thread.Sleep(50);
            }
            //not good - port must have hung
            throw new Exception("Camera response timeout");
        }



    }
}
