/*
 * Sends VISCA-over-IP datagrams to a camera over UDP and collects its replies, and keeps
 * per-camera settings with model-dependent limits. Open creates the UdpClient and, if asked,
 * starts a receive loop whose callback trims each datagram and queues it in a shared locked
 * buffer. read polls that buffer for the packet whose header sequence number matches, removes it,
 * and throws ViscaTimeoutException if none arrives in time. Open must run before Write, read or
 * StartListening, since they use the client it creates. ViscaCamera holds position, zoom and focus
 * state plus limits chosen by CameraType.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using static Elrofen.Cameras.Serial.IODriverHelper;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
    public class UDPViscaOverIPConnection
    {

        /// <summary>
        /// Datagrams queued by the receive loop, each kept with its 8-byte header; AddToInputBuffer
        /// adds, read and clearBuffers remove, and every access locks SyncRoot.
        /// </summary>
        ArrayList inBuffer; 

        UdpClient sender;
        IPAddress senderIP = null;
        Socket sock;

        /// <summary>
        /// Set by StartListening and cleared by Close; ReceiveCallback checks it before handling a
        /// datagram and re-arming, which is how the receive loop stops.
        /// </summary>
        private bool receiveData = false;

        public IPAddress getIP()
        {
            return senderIP;
        }

        /// <summary>
        /// A logging failure is swallowed so the packet is still queued for read.
        /// </summary>
        public void AddToInputBuffer(byte[] data)
        {
            try {LogRawData (data, LogMessageType.Rx); } // No event, can't have events invoking events.
            catch (Exception e) { }

            lock (inBuffer.SyncRoot)
            {
                inBuffer.Add(data);
            }
        }

        private Action<string, LogMessageType> writeLog;
        /// <summary>
        /// Forwards the serial error type to Log, and only when a subscriber exists.
        /// </summary>
        private void serialPort1_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            if (Log != null)
            {
                Log("RS-232 Error: " + e.EventType.ToString(), LogMessageType.RxError);
            }
        }

        public delegate void LogHandler(string message, LogMessageType type);

        public event LogHandler Log;

        int port;
        public int Port
        {
            get { return port; }
            set { port = value; }
        }


        /// <summary>
        /// Only stores settings; no socket exists until Open. timeout is in milliseconds and sets
        /// how long read polls.
        /// </summary>
        public UDPViscaOverIPConnection(IPAddress ip, int timeout,  bool listenForResponses,bool logAllData=false)
        {
            this.logAllData = logAllData;
            this.senderIP = ip;
            this.timeout = timeout;
            this.listenForResponses = listenForResponses;

            inBuffer = new ArrayList();
        }

        int defaultTimeout = 15000;
        IPEndPoint endPoint;
        /// <summary>
        /// With withServer the client binds to an ephemeral local port and Write addresses endPoint
        /// on every send; otherwise the client is connected once here and sends without an address.
        /// Socket errors inside the try print and return false.
        /// </summary>
        public bool Open(bool withServer=false)
        {
            isRunningWithServer = withServer;

            if (withServer)
                sender = new UdpClient(0);
            else
                sender = new UdpClient();

            try
            {
                // 52381 is the standard VISCA-over-IP UDP port.
                endPoint = new IPEndPoint(senderIP, 52381);

                if(withServer==false)
                    sender.Connect(endPoint);

                if (listenForResponses)
                    StartListening();

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Builds a hex dump such as "81 01 04 00 02 FF " from the bytes; it always goes to the
        /// console, but reaches Log only when logAllData is set.
        /// </summary>
        void LogRawData(byte[] data, LogMessageType messageType)
        {
            string prefix = "Visca over IP " + 
                                        ((messageType == LogMessageType.Rx) ? "Rx" : "Tx") + " ";

            string log = "Connection with Visca device @ " + senderIP.ToString() + " has Rx'ed the data: ";
            foreach (byte b in data)
                log += b.ToString("X2") + " ";

            Console.WriteLine(prefix + log);

            if (logAllData && Log != null)
                Task.Run(() => { Log(log, messageType); });
        }

        /// <summary>
        /// Bytes 4 to 7 are reversed and zero-padded, so on a little-endian host BitConverter
        /// yields them as a big-endian number: 00 00 01 2C gives 300. Packets shorter than 8 bytes
        /// make the indexing throw.
        /// </summary>
        long fromBeginningOfPacket(byte[] data)
        {
            return BitConverter.ToInt64(new byte[] { data[7], data[6], data[5], data[4], 0, 0, 0, 0 }, 0);
        }
        
        public void clearBuffers()
        {
            lock (inBuffer.SyncRoot)
            {
                // Cleared in place, so readers and the receive callback keep locking the same
                // SyncRoot.
                inBuffer.Clear();
            }
        }

        /// <summary>
        /// Scans the buffer, sleeps 100 ms and retries until a match or the tries run out. A null
        /// sequenceNumber takes the oldest packet; otherwise only a packet with that sequence
        /// number, or 0 or 1 when alsoAllow01SeqNum is set, is taken and removed.
        /// </summary>
        public byte[] read(long? sequenceNumber, bool trimPayloadAndSequenceNumber = true, bool longTimeout=false, bool alsoAllow01SeqNum = false)
        {
            
            int i;
            byte[] rv = new byte[0];
            bool returnMatch=false;

            int tries;
            int pollingPeriod = 100; // For some reason I had previouslt thought this should be higher but I think its working now.

            // With timeout 1000 this gives 10 tries: 11 scans with 10 sleeps between them. A
            // timeout under 100 gives 0, so one scan and no wait.
            tries = timeout / pollingPeriod;

            // longTimeout swaps in the 15000 ms default, so 150 tries.
            if (longTimeout)
                tries = defaultTimeout / pollingPeriod;

            while (true)
            {
                
                lock(inBuffer.SyncRoot)
                {
                    if(inBuffer!=null && inBuffer.Count >0)
                    {

                        // Find matching sequnce number

                        for (i = 0; i < inBuffer.Count; i++)
                        {
                            long incommingSeqNum = fromBeginningOfPacket((byte[])inBuffer[i]);

                            if(sequenceNumber!=null)
                            {
                                // A packet is skipped only when it fails every allowed match; with
                                // alsoAllow01SeqNum off, only an exact sequence number passes.
                                if(sequenceNumber!=incommingSeqNum && 
                                    (alsoAllow01SeqNum==false || incommingSeqNum != 1) &&
                                    (alsoAllow01SeqNum==false || incommingSeqNum != 0))
                                    continue;
                            }

                            rv = (byte[])inBuffer[i];
                            inBuffer.RemoveAt(i);
                            returnMatch = true;
                            break;
                        }
                    }

                    // Caps the buffer: past 10000 unread packets the oldest 9000 are dropped, so
                    // replies nobody read cannot grow it without bound.
                    if(inBuffer.Count > 10000)
                        inBuffer.RemoveRange(0, 9000);
                }

                if (returnMatch)
                {
                    // Skip(8) drops the header, returning only the VISCA payload.
                    if (trimPayloadAndSequenceNumber)
                        return rv.Skip(8).ToArray();
                    else
                        return rv;
                }

                // Post-decrement means the check fails once tries reaches 0, after the last scan.
                if (tries-- <= 0)
                    break;

                Thread.Sleep(pollingPeriod);
            }

            string errorMessage = "Connection with Visca device timed out going for Sequence Number " + sequenceNumber + 
                                ", after Timeout ms=" + this.timeout + 
                                ", @ " + senderIP.ToString() + ".";
            
            
            Log?.Invoke(errorMessage, LogMessageType.RxError);

            // Throws only after the Log event is raised, so subscribers see the timeout even if
            // the caller catches it.
            throw new ViscaTimeoutException(errorMessage);
        }

        private bool logAllData;
        private bool isRunningWithServer;
        private bool listenForResponses;
        private int timeout;

        /// <summary>
        /// Clearing receiveData first stops ReceiveCallback from re-arming; closing sender then
        /// ends the pending receive.
        /// </summary>
        public void Close()
        {
            if(listenForResponses)
            {
                receiveData = false;
    
                if(sock!=null) {sock.Close(); sock.Disconnect(true);}
            }
            
            sender.Close();
        }

        /// <summary>
        /// Returns the byte count as soon as the send is started; SendAsync is not awaited, so only
        /// errors raised while starting it reach the catch, which returns 0.
        /// </summary>
        public int Write(byte[] WriteBytes)
        {
            try
            {
                LogRawData(WriteBytes, LogMessageType.Tx); // Sync!? Thread issues?

                if(isRunningWithServer)
                {
                    // Running with server

                    sender.SendAsync(WriteBytes, WriteBytes.Length, endPoint);
                }
                else
                {
                    // Running without server

                    // We are using this form because we connected the sender 
                    // when we opened it.

                    sender.SendAsync(WriteBytes, WriteBytes.Length);
                }

                return WriteBytes.Length;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return 0;
        }
        


        /// <summary>
        /// Starts one outstanding BeginReceive; ReceiveCallback keeps the loop going by starting
        /// the next one.
        /// </summary>
        public void StartListening()
        {
            receiveData = true;
            sender.BeginReceive(ReceiveCallback, null);
        }
        void ReceiveCallback(IAsyncResult ar)
        {
            // Once receiveData is false the callback neither queues data nor re-arms, so the loop
            // ends.
            if (receiveData)
            {
                try
                {
                    // Get all the data!

                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);

                    Byte[] receivedBytes = sender.EndReceive(ar, ref remoteEP);

                    // Trim for some reason the Camera gives
                    // us extra data when we know how many bytes each packet is?

                    int end = receivedBytes.Length - 1;
                    // Trailing zero bytes are dropped; VISCA messages end with 0xFF, so a 16-byte
                    // datagram ending in FF 00 00 is stored as 14 bytes. An all-zero or empty
                    // datagram drives end below zero, and that exception is logged by the general
                    // catch.
                    while (receivedBytes[end] == 0)
                        end--;

                    // Cut out the payload we want
                    byte[] buffer = new byte[end + 1];
                    Array.Copy(receivedBytes, buffer, end + 1);

                    

                    AddToInputBuffer(buffer);

                }
                catch (SocketException e)
                {
                    Log?.Invoke("Connection with Visca device has suffered failure during Receive process : " + 
                        e.Message, LogMessageType.RxError);
                }
                catch (Exception e)
                {
                    Log?.Invoke("Connection with Visca device has suffered an unknown failure during Receive process : " + 
                        e.Message, LogMessageType.RxError);
                }
                finally
                {
                    // Receiving is re-armed in finally so that one bad packet does not stop the
                    // listener. Once receiveData is false the callback does nothing and the loop
                    // ends; a Close that comes after the check leaves a disposed client here.
                    try
                    {
                        sender.BeginReceive(ReceiveCallback, null);
                    }
                    catch (ObjectDisposedException) { }
                }
            }
        }


    }

/// <summary>
/// Holds one camera's state and exposes model limits; each limit switch falls back to a default for
/// any CameraType it does not list.
/// </summary>
public class ViscaCamera
{
    private bool _power;
    private AEMode _exposureMode = AEMode.None;

    private byte _addressByteIn;
    private byte _addressByteOut;

    // pozice prvku kamery
    private ushort _zoom = 0xFF;
    private ushort _brightness;
    private ushort _focus;

    // pozice prvku kamery ve stopnich
    private int _xpos;
    private int _ypos;

    private CameraType _comMode;
    private FocusMode _focusMode = FocusMode.None;

    public ViscaCamera(int camNum, CameraType comMode)
    {
        // Camera 1 gives AddressByteOut 0x81 and AddressByteIn 0x90. The multiply by 16 wraps on
        // the byte cast from camNum 8 upward, giving 0x00 for 8.
        _addressByteOut = (byte)(0x80 + camNum);
        _addressByteIn = (byte)(0x80 + camNum*16);
        _comMode = comMode;
    }

    public byte AddressByteOut
    {
        get { return _addressByteOut; }
    }
    public byte AddressByteIn
    {
        get { return _addressByteIn; }
    }

    public ushort Zoom
    {
        get { return _zoom; }
        set { _zoom = value; }
    }

    public int Xpos
    {
        get{ return _xpos;}
        set{ _xpos = value;}
    }

    public int Ypos
    {
        get{ return _ypos;}
        set{ _ypos = value;}
    }

    /// <summary>
    /// Highest focus position per model; unlisted models get 0x8400, the same as D100.
    /// </summary>
    public int FocusMax
    {
        get
        {
            switch (_comMode)
            {
                case CameraType.D30: return 0x9fff;
                case CameraType.D70: return 0xc000;
                case CameraType.D100: return 0x8400;
                case CameraType.H100:
                case CameraType.BRCX1000:
                    return 0xf000;
	            case CameraType.SRG:
                case CameraType.SRG360:
                case CameraType.CR_N500:
                case CameraType.SRGX400:
                    return 0xf000;
                case CameraType.CR_N300:
                    return 0xf000;
                case CameraType.VC_A50P:
                case CameraType.VC_A70P:
                    return 0x0575;
	            case CameraType.VC_TR40:
	                return 0x4280;
	            case CameraType.SABER_X:
                case CameraType.SABER_IP20:
                    return 0x4000;
                default:
                    return 0x8400;
            }
        }
    }
    /// <summary>
    /// Minimal value of focus depends on the used camera 
    /// </summary>
    public int FocusMin
    {
        get {
            switch (_comMode)
            {
                // These models allow focus down to 0; every other model starts at 0x1000.
                case CameraType.BRCX1000:
                case CameraType.CM60:
                case CameraType.VC_A50P:
                case CameraType.CM70:
                case CameraType.VC_A70P:
                case CameraType.CR_N500:
                case CameraType.CR_N300:
                case CameraType.VC_TR40:
                case CameraType.CM93:
	            case CameraType.SABER_X:
                case CameraType.SABER_IP20:
                    return 0x0000;
                default:
                    return 0x1000;
            }
            
        }
    }

    /// <summary>
    /// Only BRCX1000, CR_N500 and CR_N300 get a nonzero near speed byte (0x34); all others get
    /// 0x00.
    /// </summary>
    public byte FocusSpeedNear
    {
        get
        {
            switch (_comMode)
            {
                case CameraType.BRCX1000:
                case CameraType.CR_N500:
                case CameraType.CR_N300:
                    return 0x34;
                default:
                    return 0x00;
            }
        }
    }

    /// <summary>
    /// Far counterpart of FocusSpeedNear: 0x24 for the same three models, 0x00 otherwise.
    /// </summary>
    public byte FocusSpeedFar
    {
        get
        {
            switch (_comMode)
            {
                case CameraType.BRCX1000:
                case CameraType.CR_N500:
                case CameraType.CR_N300:
                    return 0x24;
                default:
                    return 0x00;
            }
        }
    }

    /// <summary>
    /// Zoom limit per model; unlisted models get 65535, the full ushort range, so no zoom value is
    /// clipped for them.
    /// </summary>
    public int ZoomMax
    {
        get
        {
            switch (_comMode)
            {
                case CameraType.D30: return 0x03ff;
            case CameraType.D70: return 0x7ac0;
                case CameraType.D100: return 0x7ac0;
                case CameraType.H100:
	            case CameraType.SRG:
                case CameraType.SRG360:
	            case CameraType.SRGX400:
                    return 0x7ac0;
                case CameraType.BRCX1000:
                case CameraType.CR_N500:
                case CameraType.CR_N300:
                    return 0x6000;
                case CameraType.VC_A50P:
                case CameraType.VC_A70P:
	            case CameraType.VC_TR40:
	            case CameraType.SABER_X:
                case CameraType.SABER_IP20:
                    return 0x4000;
                default:
                    return 65535; //maximalni rozliseni zvoleno, aby se pri bozi kameier nemuselo nic resit
            }
        }
    }

    /// <summary>
    /// Pan limit; the listed wide-range models get 0xfffff (1048575), unlisted ones 65535.
    /// </summary>
    public int CameraMaxX
    {
        get
        {
            switch (_comMode)
            {
                case CameraType.D30: return 880;
                case CameraType.D70: return 2267;
                case CameraType.D100: return 1440;
                case CameraType.BRCH900:
                case CameraType.BRCX1000:
                case CameraType.SRG360:
                case CameraType.CR_N500:
                case CameraType.CR_N300:
                    return 0xfffff;
                default:
                    return 65535; //maximalni rozliseni zvoleno, aby se pri boze kameier nemuselo nic resit
            }
        }
    }

    /// <summary>
    /// Tilt limit; only SRG360 gets 0xfffff, D-series models have small fixed ranges, others 65535.
    /// </summary>
    public int CameraMaxY
    {
        get
        {
            switch (_comMode)
            {
                case CameraType.D30: return 300;
                case CameraType.D70: return 1200;
                case CameraType.D100: return 360;
                case CameraType.SRG360:
                    return 0xfffff;
                default:
                    return 65535; //maximalni rozliseni zvoleno, aby se pri boze kameier nemuselo nic resit
            }
        }
    }

    public bool Power
    {
        get { return _power; }
        set { _power = value; }
    }
    public AEMode ExposureMode
    {
        get { return _exposureMode; }
        set { _exposureMode = value; }
    }
    public ushort Brightness
    {
        get { return _brightness; }
        set { _brightness = value; }
    }
    public ushort Focus
    {
        get { return _focus; }
        set { _focus = value; }
    }
    public FocusMode FocusMode
    {
        get { return _focusMode; }
        set { _focusMode = value; }
    }
}
}
