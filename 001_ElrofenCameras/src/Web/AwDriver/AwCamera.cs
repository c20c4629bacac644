using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Elrofen.Cameras.Web.AwDriver
{
    /// <summary>
    /// Class that controls a single Panasonic HD Integrated Camera over the network via HTTP requests.
    /// </summary>
    public class AwCamera
    {
        /// <summary>
        /// The camera number, according to the camera controller's configuration.
        /// </summary>
        int _camNum;

        /// <summary>
        /// The IP address of the camera on the network.
        /// </summary>
        IPAddress _camIP;

        /// <summary>
        /// The maximum time in ms to wait for a camera response.
        /// </summary>
        int _timeout;

        /// <summary>
        /// HTTP client for sending web requests.
        /// </summary>
        HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// HTTP URI of the camera's control interface.
        /// </summary>
        private string _baseURI = @"http://";

        /// <summary>
        /// HTTP URI of the camera's control command interface.
        /// </summary>
        private string _cmdURI = @"/cgi-bin/aw_ptz";


        /// <summary>
        /// Set only by initCamera: true when the connection test reply starts with "OK".
        /// </summary>
        public bool CamExist;

        /// <summary>
        /// The TCP Listener of the camera.
        /// </summary>
        TcpListener _tcpListener;

        /// <summary>
        /// The string that indicates the sent message.
        /// </summary>
        string SendMsg = string.Empty;

        /// <summary>
        /// The reception state.
        /// </summary>
        bool _received = true;

        /// <summary>
        /// The reception thread.
        /// </summary>
        Thread _receiveThread;

        /// <summary>
        /// Indicates if the camera sent back the trailing message for the last command.
        /// </summary>
        bool _trailBackReceived;

        /// <summary>
        /// Indicates the date/time when the last camera electronic message was received.
        /// </summary>
        DateTime _lastCamMessageReceived;

        /// <summary>
        /// Indicates if the camera's power is on.
        /// </summary>
        bool _power;

        /// <summary>
        /// Port used to receive camera electronic messages
        /// </summary>
        int _myPort = 31001;

        /// <summary>
        /// The brightness of the camera.
        /// </summary>
        ushort _brightness;

        /// <summary>
        /// The camera exposure mode.
        /// </summary>
        AEMode _exposureMode = AEMode.None;

        /// <summary>
        /// The zoom value.
        /// </summary>
        ushort _zoom = 0xFF;

        /// <summary>
        /// The focus mode
        /// </summary>
        FocusMode _focusMode = FocusMode.None;

        /// <summary>
        /// The focus value
        /// </summary>
        ushort _focus;

        /// <summary>
        /// The camera type.
        /// </summary>
        CameraType _cameraType = CameraType.AW_UEXX;

        /// <summary>
        /// The pan position.
        /// </summary>
        int _xposition = 0;

        /// <summary>
        /// The tilt position.
        /// </summary>
        int _yposition = 0;

        /// <summary>
        /// Indicates whether the camera position has was checked once after an Absolute move.
        /// </summary>
        public bool CheckPosition = false;

        /// <summary>
        /// Indicates whether the camera zoom position has was checked once after an Absolute move.
        /// </summary>
        public bool CheckZoom = false;

        /// <summary>
        /// Indicates whether the camera focus position has was checked once after an Absolute move.
        /// </summary>
        public bool CheckFocus = false;

        /// <summary>
        /// Indicates whether the Calls in AbsoluteTo are allowed.
        /// </summary>
        public bool OnAbsMove = false;

        /// <summary>
        /// True, if the camera reported that it is still busy.
        /// </summary>
        bool _WasCamBusy;

        /// <summary>
        /// Constructor of the Panasonic AW camera controller.
        /// </summary>       
        /// <param name="camNum">The camera number, according to the camera controller's configuration.</param>
        /// <param name="ip">The IP address of the camera on the network.</param>
        /// <param name="timout">Timeout for camera responses, in ms.</param>
        /// <param name="initialPort">The base port from which the listener port of this camera is derived</param>
        /// <param name="comMode">The camera type</param>
        public AwCamera(int camNum, IPAddress ip, int timout, int initialPort, CameraType comMode)
        {
            _camIP = ip;
            _timeout = timout;
            _camNum = camNum;
            _cameraType = comMode;

            // Each camera gets its own listener port. With initialPort 31000, camera 3 listens on
            // 31003. OpenSocket may still raise it if that port is taken.
            _myPort = initialPort + camNum;
            _httpClient.BaseAddress = new Uri(_baseURI + _camIP.ToString());
            // This timeout covers every request sent through this client, including Check,
            // SendRequest and the power-off in Close.
            _httpClient.Timeout = System.TimeSpan.FromMilliseconds(_timeout);
        }

        /// <summary>
        /// The log handler
        /// </summary>
        public event CameraControl.LogHandler Log;

        /// <summary>
        /// Prints a log message.
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="type">The log message type</param>
        protected void OnLog(string message, LogMessageType type)
        {
            if (Log != null)
            {
                Log(message, type);
            }
        }

        /// <summary>
        /// Initializes a single camera: Sets up HTTP communications and initializes the camera's current pan/tilt.
        /// </summary>
        public void initCamera()
        {
            //Tests if a connection to the camera's local HTTP Interface is possible.

            string[] responseMessage = SendRequest(new string[] { "Camera", "Connected" }, true, 2);

            // SendRequest leaves "False" in slot 0 unless an OK reply body was read, so only a
            // body starting with "OK" marks the camera present. Slot 1 then holds the request path
            // that is logged as the reason.
            if (responseMessage[0].StartsWith("OK"))
            {

                CamExist = true;
            }
            else
            {
                //Camera is not there.
                CamExist = false;
                OnLog(string.Format("Failed to open Listener for camera #{0} because: {1}", _camNum, responseMessage[1]), LogMessageType.RxError);

                // A missing camera 1 throws and aborts the whole connect. Any other missing camera
                // is only logged, and it gets no listener thread.
                if (_camNum == 1)
                {
                    //If the first camera is not there, nothing works and 'connect' must be aborted.                  
                    throw new Exception(string.Format("Failed to open Listener for camera #{0} because: {1}", _camNum, responseMessage[1]));
                }

                return;
            }

            //Create a thread for receiving camera messages
            _receiveThread = new Thread(new ThreadStart(OpenSocket));
            // This thread only opens the listener and sends Check. Later messages arrive on the
            // asynchronous accept callbacks, not on this thread.
            _receiveThread.Name = "Thread_Socket";
            _receiveThread.Start();

        }

        /// <summary>
        /// The Camera Property Zoom 
        /// </summary>
        public ushort Zoom
        {
            get { return _zoom; }
            set { _zoom = value; }
        }

        /// <summary>
        /// The Camera Property Pan
        /// </summary>
        public int Xpos
        {
            get { return _xposition; }
            set { _xposition = value; }
        }
        /// <summary>
        /// The Camera Property Tilt 
        /// </summary>
        public int Ypos
        {
            get { return _yposition; }
            set { _yposition = value; }
        }

        public int FocusMax
        {
            // The focus and zoom bounds are fixed and do not depend on the camera type.
            get { return 4095; }
        }

        public int FocusMin
        {
            get { return 1365; }
        }

        public int ZoomMax
        {
            get { return 4095; }
        }

        public int ZoomMin
        {
            get { return 1365; }
        }

        public int CameraMaxX
        {
            get
            {
                // Pan limits depend on the camera type. Types not listed here fall back to 0xFFFF.
                switch (_cameraType)
                {
                    case CameraType.D30: return 880;
                    case CameraType.D70: return 2267;
                    case CameraType.D100: return 1440;
                    case CameraType.BRCH900:
                    case CameraType.BRCX1000:
                    case CameraType.SRG360:
                    case CameraType.CR_N500:
                    case CameraType.CR_N300: return 0xfffff;
                    default: return 0xFFFF;
                }
            }
        }

        public int CameraMaxY
        {
            get
            {
                switch (_cameraType)
                {
                    case CameraType.D30: return 300;
                    case CameraType.D70: return 1200;
                    case CameraType.D100: return 360;
                    case CameraType.SRG360: return 0xfffff;
                    default: return 0xFFFF;
                }
            }
        }

        /// <summary>
        /// The Power Property
        /// </summary>
        public bool Power
        {
            get { return _power; }
            set { _power = value; }
        }


        /// <summary>
        /// The exposure mode.
        /// </summary>
        public AEMode ExposureMode
        {
            get { return _exposureMode; }
            set { _exposureMode = value; }
        }
        /// <summary>
        /// The Camera Property brightness
        /// </summary>
        public ushort Brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        /// <summary>
        /// The camera focus value.
        /// </summary>
        public ushort Focus
        {
            get { return _focus; }
            set { _focus = value; }
        }

        /// <summary>
        /// The camera focus mode.
        /// </summary>
        public FocusMode FocusMode
        {
            get { return _focusMode; }
            set { _focusMode = value; }
        }

        /// <summary>
        /// Checks the connection to the camera and powers it on.
        /// </summary>
        bool Check(int retries)
        {
            try
            {
                // This status inquiry is sent, but its reply is not inspected.
                string test = _httpClient.GetAsync(string.Format(@"{0}?inq=2&cnt=1&port={1}&cam={2}", _cmdURI, _myPort, _camNum)).Result.Content.ReadAsStringAsync().Result;
                string testReason = _httpClient.GetAsync(_cmdURI + @"?cmd=%23DPR&cam=1").Result.Content.ReadAsStringAsync().Result;

                // A reply ending in "8" counts as not supported. Each retry repeats both requests
                // through recursion, so up to retries + 1 attempts are made.
                if (testReason.EndsWith("8") && retries > 0)
                {
                    OnLog(string.Format("Camera #{0} responded with CommandNotSupported while connecting to IP {1}, port {2}. Will try port + 1.", _camNum, _camNum, _camIP, _myPort), LogMessageType.RxError);
                    return Check(retries - 1);
                }
                else if (testReason.EndsWith("8") && retries <= 0)
                {
                    return false;
                }
                else
                {
                    _WasCamBusy = false;
                    // The power-on request is not awaited, so Check returns true before the camera
                    // answers it.
                    _httpClient.GetAsync(_cmdURI + @"?cmd=%23O1&res=1"); //Power On               
                    return true;
                }

            }
            catch (Exception e)
            {
                // Any failure, including the client timeout, uses the same retry count as a
                // not-supported reply.
                OnLog(string.Format("Failed to contact camera #{0} on IP {1}, port {2} because: {3}.", _camNum, _camNum, _camIP, _myPort, e.Message), LogMessageType.RxError);
                if (retries > 0)
                {
                    return Check(retries - 1);
                }
                else
                {
                    return false;
                }
            }
        }



        /// <summary>
        /// Method for receiving and processing camera messages.
        /// </summary>
        void OpenSocket()
        {
            try
            {
                //Open TCP Server to receive messages
                _tcpListener = new TcpListener(IPAddress.Any, _myPort);
                _tcpListener.Start();

                _received = true;
                // The listener is passed as state here. The re-armed accept in ProcessMessage
                // passes null, and only the field is used.
                _tcpListener.BeginAcceptTcpClient(new AsyncCallback(ProcessMessage), _tcpListener);
            }
            catch (SocketException se)
            {
                // When the port is in use, the next port is tried by recursion. Any other
                // SocketException is caught here, and execution continues to Check(2).
                if (se.SocketErrorCode == SocketError.AddressAlreadyInUse && _myPort <= 65535)
                {
                    //Port already in use, try next one
                    OnLog(string.Format("Camera #{0} responded with AddressAlreadyInUse while connecting to IP {1}, port {2}. Will try port + 1.", _camNum, _camNum, _camIP, _myPort, se.Message), LogMessageType.RxError);
                    _myPort++;
                    OpenSocket();
                    return;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Camera #{0} responded with exception [{3}] while connecting to IP {1}, port {2}.", _camNum, _camNum, _camIP, _myPort, e.Message));
            }
            //Tell the camera that app started.
            Check(2);

            // This starts the silence clock used by CheckForReconnect. While it is still
            // DateTime.MinValue, no reconnect test is made.
            _lastCamMessageReceived = DateTime.Now;
        }

        /// <summary>
        /// Parses and processes a received message from the camera.
        /// The messages are fixed length and follow the Panasonic protocol
        /// specifications.
        /// </summary>
        /// <param name="ar">The message received.</param>
        void ProcessMessage(IAsyncResult ar)
        {
            // Close clears this flag before stopping the listener. The callback that Stop triggers
            // then returns here instead of calling EndAccept on a stopped listener.
            if (!_received)
            {
                return;
            }
            try
            {
                TcpClient tcpClient = _tcpListener.EndAcceptTcpClient(ar);
                // The accept is re-armed before this message is handled, so the camera's next
                // connection is accepted even if this one fails or is rejected.
                _tcpListener.BeginAcceptTcpClient(new AsyncCallback(ProcessMessage), null);

                IPAddress remoteAddress = ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address;
                // A listener bound to IPAddress.Any may report IPv4 peers as IPv4-mapped IPv6
                // addresses. Both sides are normalized so that Equals compares like with like.
                if (remoteAddress.IsIPv4MappedToIPv6)
                {
                    remoteAddress = remoteAddress.MapToIPv4();
                }
                IPAddress cameraAddress = _camIP.IsIPv4MappedToIPv6 ? _camIP.MapToIPv4() : _camIP;
                if (!remoteAddress.Equals(cameraAddress))
                {
                    //Only the configured camera may report its state on this port.
                    tcpClient.Close();
                    return;
                }

                NetworkStream networkStream = tcpClient.GetStream();

                string responseText;

                int panPosition;
                int tiltPosition;
                ushort zoomPosition;
                ushort focusPosition;

                // Read the first message send by the client
                Byte[] bytes = new Byte[556];
                try
                {
                    // Only one read of at most 556 bytes is made. A message split across reads is
                    // parsed in part. Only the bytes read are decoded.
                    int length = networkStream.Read(bytes, 0, 556);
                    string message = Encoding.UTF8.GetString(bytes, 0, length);

                    if (!_trailBackReceived)
                    {
                        // SendMsg is inserted as regex text. It must equal the echo text, msg[2],
                        // of the last SendCommand for the confirmation to match.
                        Regex TrailingFormat = new Regex("HTTP/1.1 200 OK[^0-9a-z]{1}Access-Control-Allow-Origin: " + SendMsg + "[^0-9a-z]{1}Content-Length: (.+?)[^0-9a-z]{1}Content-Type: text/plain[^0-9a-z]{2}");
                        Match TrailingMatches = TrailingFormat.Match(message);
                        //Try match TrailingMessage
                        if (TrailingMatches.Success)
                        {
                            SendMsg = string.Empty;
                            _trailBackReceived = true;
                            // Group 1 is the value after "Content-Length: ", and it is logged as
                            // it is.
                            string contentLength = TrailingMatches.Groups[1].Value;
                            OnLog(string.Format("TrailBackReceived opens up Camera #{0} at IP {1} for messaging (trail said {2}).", _camNum, ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address, contentLength), LogMessageType.Rx);
                        }
                    }

                    //Try match a current state indicator

                    Regex respFormat = new Regex(@"HTTP/1.1 200 OK.{2}Content-Type: text/plain.{1}Content-Length: (.+?)\x0d(.*)");
                    Match Matches = respFormat.Match(message);
                    if (Matches.Success)
                    {
                        // Group 2 is the text after the carriage return that ends the
                        // Content-Length line.
                        responseText = Matches.Groups[2].Value; //Extract Text Message 

                        panPosition = 0;
                        tiltPosition = 0;
                        zoomPosition = 0;
                        focusPosition = 0;
                        if (responseText.StartsWith(@"OSE:02"))//PTZF PT Pos
                        {
                            // example: OSE:02XXXXYYYY

                            panPosition = Int32.Parse(responseText.Substring(6, 4), System.Globalization.NumberStyles.HexNumber);

                            tiltPosition = Int32.Parse(responseText.Substring(10, 4), System.Globalization.NumberStyles.HexNumber);
                            if (OnAbsMove)
                            {
                                // During an absolute move, the report is only compared with the
                                // target held in Xpos/Ypos, within ±1. For example, target 0x8000
                                // accepts 0x7FFF to 0x8001. Otherwise the report becomes the
                                // stored position.
                                if (Xpos - 1 <= panPosition && Xpos + 1 >= panPosition
                                    && Ypos - 1 <= tiltPosition && Ypos + 1 >= tiltPosition)
                                {
                                    CheckPosition = true;
                                }
                                else
                                    CheckPosition = false;

                            }
                            else
                            {
                                Xpos = panPosition;
                                Ypos = tiltPosition;
                                CheckPosition = false;
                            }
                        }
                        else if (responseText.StartsWith(@"OSE:03"))//PTZF Zoom Focus
                        {
                            zoomPosition = UInt16.Parse(responseText.Substring(6, 3), System.Globalization.NumberStyles.HexNumber);
                            focusPosition = UInt16.Parse(responseText.Substring(9, 3), System.Globalization.NumberStyles.HexNumber);
                            if (OnAbsMove)
                            {
                                // Zoom counts as reached within ±1 of the target in Zoom.
                                CheckZoom = ((Zoom - 1) > zoomPosition || (Zoom + 1) < zoomPosition) ? false : true;
                                // In auto focus mode, focus always counts as reached, whatever
                                // value is reported.
                                CheckFocus = ((Focus - 1) > focusPosition || (Focus + 1) < focusPosition) && FocusMode != Elrofen.Cameras.FocusMode.Auto ? false : true;
                            }
                            else
                            {

                                Zoom = zoomPosition;
                                CheckZoom = false;
                                Focus = focusPosition;
                                CheckFocus = false;
                            }
                        }
                        else if (responseText == @"OSE:74:1")//Range Check Error Camera still busy
                        {
                            // While this flag is set, the one-second silence test in
                            // CheckForReconnect is skipped, leaving only the 68-second one. Check
                            // clears the flag.
                            _WasCamBusy = true;
                        }
                        else if (responseText.StartsWith(@"OSE:73"))//Ack Get Status 
                        {
                            // Only this acknowledgement refreshes the silence clock. Position and
                            // zoom reports do not.
                            _lastCamMessageReceived = DateTime.Now;
                        }
                    }
                }
                catch (Exception)
                {
                    // A read or parse failure drops only this connection. The next accept is
                    // already armed.
                    tcpClient.Close();
                    return;
                }
                // Only one message is read from a connection, so it is closed once handled.
                tcpClient.Close();
            }
            catch (Exception)
            {
                // Reached when Close stops the listener while this callback runs, or the accept
                // cannot be re-armed. Thrown on, it would be unhandled on this thread-pool thread
                // and end the process.
            }
        }

        /// <summary>
        /// Check if still connected to the Camera and if not, tries to reconnects to it
        /// </summary>
        bool CheckForReconnect()
        {
            //If we haven't heard from the camera, test if it's still connected.
            if ((_lastCamMessageReceived != DateTime.MinValue) && (DateTime.Now - _lastCamMessageReceived).TotalSeconds > 68
                || (_lastCamMessageReceived != DateTime.MinValue) && ((DateTime.Now - _lastCamMessageReceived).TotalSeconds >= 1 && !_WasCamBusy))
            {
                // A time 30 s in the future makes the elapsed time negative. For example, the ≥1 s
                // test can fire again only after 31 s, and the 68 s test only after 98 s.
                _lastCamMessageReceived = DateTime.Now.AddSeconds(30); //Prevent any other tests during the next 30 seconds.
                bool bOk = Check(0);

                //Bring connection back to normal if exception
                if (!bOk)
                {
                    // On failure the clock restarts from now, so the next command tests again
                    // after 1 s unless the camera reports busy.
                    _lastCamMessageReceived = DateTime.Now;
                    _WasCamBusy = false;
                }

                return bOk;
            }

            //Camera is there, its all normal.
            return true;
        }

        /// <summary>
        /// Formats the HTTP request parameters
        /// </summary>
        /// <param name="msg">Message to format</param>
        string CalcParam(string[] msg)
        {
            string param = string.Empty;
            // Elements from index 3 on are appended as they are. Indexes 0 to 2 are cmd, res and
            // the echo text. For example, {"#O1","1","p1","&x=2"} gives "&x=2".
            if (msg.Length >= 3)
            {
                for (int i = 3; i < msg.Length; i++)
                {
                    param += msg[i];
                }
            }
            return param;
        }

        /// <summary>
        /// Send a command to the camera.
        /// </summary>
        /// <param name="msg">Command string to send.</param>
        /// <param name="wait">Wait for response?</param>
        /// <param name="retries">Number of non-reception retries.</param>
        public bool SendCommand(string[] msg, bool wait, int retries, bool longTimeout = false)
        {
            if (!CheckForReconnect()) { return false; }

            bool Success;
            string content;
            int recTimeout = _timeout;
            if (longTimeout)
            {
                // A long timeout is 1.5 times the normal one. For example, 1000 ms becomes 1500
                // ms.
                recTimeout = _timeout + (_timeout / 2);
            }
            string HTTPMsg = _cmdURI + "?cmd=" + msg?[0] + CalcParam(msg) + "&res=" + msg?[1] + "&cam=";
            try
            {
                // The flag is cleared before the request is sent, so a confirmation left over from
                // an earlier command is not counted for this one.
                SendMsg = msg[2];

                _trailBackReceived = false;

                OnLog(string.Format("Sending msg to Camera #{0} {1}.", _camNum, HTTPMsg), LogMessageType.Tx);
                Task<System.Net.Http.HttpResponseMessage> HTTPResponse = _httpClient.GetAsync(HTTPMsg);

                if (wait)
                {
                    if (HTTPResponse.Result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        content = HTTPResponse.Result.Content.ReadAsStringAsync().Result;
                        if (!content.StartsWith("err_parameter")
                            && !content.StartsWith("err_request")
                            && !content.StartsWith("err_requestnotsupported")
                            && !content.StartsWith("err_unknown")
                            && !content.StartsWith("err_bad_request")
                            && !content.StartsWith("err_too_many_requests"))
                        {

                            long start, now, timeout;

                            DateTime reply_time = DateTime.Now;
                            start = reply_time.Ticks;

                            //Since it accepted the message,
                            //wait a certain amount of time to see if the camera send back the message or either if
                            //it send the message back and updated its camera.
                            timeout = (TimeSpan.FromMilliseconds(recTimeout)).Ticks;

                            // This is a busy wait on the calling thread. It ends when the listener
                            // callback sets _trailBackReceived or when recTimeout elapses.
                            do
                            {
                                if (_trailBackReceived)
                                {
                                    timeout = 0;
                                }
                                reply_time = DateTime.Now;
                            }
                            while ((reply_time.Ticks - start) < timeout);



                            //If camera didn't receive the command at its trailing port 
                            //Or the command didn't send the trailing confirmation message 
                            if (!_trailBackReceived
                                && retries > 0)
                            {
                                OnLog(string.Format("Camera #{0} did not receive or respond to message, retrying ({1}) msg {2}", _camNum, retries, HTTPMsg), LogMessageType.RxError);
                                // A retry resends the whole command and clears the confirmation
                                // flag again.
                                Success = SendCommand(msg, wait, retries - 1, longTimeout);

                            }
                            else if (!_trailBackReceived
                                && retries <= 0)
                            {
                                Success = false;
                            }
                            else
                            {
                                Success = true;
                            }


                        }
                        else
                        {

                            //Camera responded that command is an unsupported command or has some other issue.
                            OnLog(string.Format("Camera #{0} did not accept message which was an {1}", _camNum, content), LogMessageType.RxError);
                            Success = false;
                        }
                    }
                    else
                    {
                        OnLog(string.Format("Camera #{0} rejected message with status {1}", _camNum, HTTPResponse.Result.StatusCode), LogMessageType.RxError);
                        Success = false;
                    }
                    return Success;
                }
            }
            catch (Exception e)
            {
                OnLog(string.Format("Camera #{0} raised an exception [{1}]", _camNum, e.Message), LogMessageType.RxError);
                if (retries > 0)
                {
                    OnLog(string.Format("Camera #{0} failed to transmit, retrying ({1}) msg {2}", _camNum, retries, HTTPMsg), LogMessageType.RxError);
                    Success = SendCommand(msg, wait, retries - 1, longTimeout);
                    return Success;
                }
            }
            // With wait false, the request is not awaited and true is returned, even after an
            // exception once the retries are used up.
            if (!wait)
                return true;
            return false;

        }

        /// <summary>
        /// Send a request to the camera.
        /// </summary>
        /// <param name="msg">Command string to send.</param>
        /// <param name="wait">Wait for response?</param>
        /// <param name="retries">Number of non-reception retries.</param>
        public string[] SendRequest(string[] msg, bool wait, int retries)
        {
            string request = _cmdURI + "?cmd=" + msg?[0] + CalcParam(msg) + "&res=" + msg?[1] + "&cam=";
            // Slot 0 stays "False" unless an OK reply body is read. Slot 1 always holds the
            // request path.
            string[] response = { "False", request };
            if (!CheckForReconnect()) { return response; }

            try
            {
                OnLog(string.Format("Sending Request to Camera #{0} {1}.", _camNum, request), LogMessageType.Tx);

                Task<System.Net.Http.HttpResponseMessage> result = _httpClient.GetAsync(request);

                if (wait)
                {
                    if (result.Result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        response[0] = result.Result.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        OnLog(string.Format("Camera #{0} rejected message with status {1}", _camNum, result.Result.StatusCode), LogMessageType.RxError);
                    }
                }
            }
            catch (Exception e)
            {
                OnLog(string.Format("Camera #{0} raised an exception [{1}]", _camNum, e.Message), LogMessageType.RxError);

                if (retries > 0)
                {
                    OnLog(string.Format("Camera #{0} failed to transmit, retrying ({1}) msg {2}", _camNum, retries, request), LogMessageType.RxError);
                    // A retry rebuilds the same request and runs the reconnect test again.
                    return SendRequest(msg, wait, retries - 1);
                }
            }
            return response;
        }

        /// <summary>
        /// Closes sockets and the receive thread for this camera.
        /// </summary>
        public void Close()
        {
            _httpClient.GetAsync(string.Format(@"{0}?cmd=%23O0&res=1&cam=1", _cmdURI, _myPort, _camNum));//Power Off
            // This must be cleared before Stop, which completes the pending accept and calls
            // ProcessMessage.
            _received = false;
            if (_tcpListener != null)
            {
                _tcpListener.Stop();
                _tcpListener = null;
            }
            if (_receiveThread != null)
            {
                _receiveThread.Abort();
                _receiveThread = null;
            }
        }
    }
}
