namespace Elrofen.Cameras.Web.AwDriver
{
    /// <summary>
    /// The Panasonic AW camera class
    /// </summary>
    public class PanasonicCameras : AwCameras
    {
        /// <summary>
        /// The IP's
        /// </summary>
        private System.Net.IPAddress[] ips;
        /// <summary>
        /// The timeout
        /// </summary>
        private int timeout;
        /// <summary>
        /// The starting port of the cameras
        /// </summary>
        private int startingPort;
        /// <summary>
        /// Number of configured camera IPs
        /// </summary>
        private int ipCount;
        

        /// <summary>
        /// Initializes a new instance of the <see cref="PanasonicCameras"/> class.
        /// </summary>
        /// <param name="ips">The ips.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="comMode">The communication mode.</param>
        /// <param name="logAllData">if set to <c>true</c> [log all data].</param>
        /// <param name="initialPort">The initial port.</param>
        public PanasonicCameras(System.Net.IPAddress[] ips, int timeout, CameraType comMode, bool logAllData = false, int initialPort = 31000)            
            : base(comMode)
        {
            // Callers must pass a non-null array, because its length is read below.
            this.ips = ips;
            this.timeout = timeout;
            _comMode = comMode;
            startingPort = initialPort;
            // ipCount is fixed here from the array length, and InitCameras allocates exactly this
            // many slots.
            ipCount = this.ips.Length;
        }

        /// <summary>
        /// Called when [log].
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        private void OnLogMethod(string message, LogMessageType type)
        {
            OnLog(message, type);
            return;
        }

        /// <summary>
        /// Closes the cameras.
        /// </summary>
        public override void CloseCameras()
        {
            // Slots are checked one by one because any entry may be null. Clearing the array
            // afterwards makes a second CloseCameras do nothing.
            if (_cameras != null)
            {
                for (int i = 0; i < _cameras.Length; i++)
                {
                    if (_cameras[i] != null) _cameras[i].Close();
                }
                _cameras = null;
            }
        }

        /// <summary>
        /// Set Cameras Power On/Off
        /// </summary>
        /// <param name="CamNum"></param>
        /// <param name="power"></param>
        /// <param name="wait"></param>
        public override void setPower(int CamNum, bool power, bool wait)
        {
            base.setPower(CamNum, power, wait);
        }

        /// <summary>
        /// Initialization of the Panasonic cameras at the configured IPs
        /// </summary>
        /// <returns>the number of cameras found</returns>
        public override int InitCameras()
        {
            // There is one slot per configured IP, whether or not a camera answers. The slot index
            // is the 1-based camera number minus one.
            _cameras = new AwCamera[ipCount];
            //loop through presumed IPs
            for (int i = 0; i < ipCount; i++)
            {
                // Every camera gets the same timeout and starting port. Its number is i + 1, so
                // the camera at ips[0] is camera 1.
                _cameras[i] = new AwCamera(i + 1, ips[i], timeout, startingPort, _comMode);

                // The handler is attached before initCamera so that messages logged during
                // initialisation already reach this class's Log.
                _cameras[i].Log += new CameraControl.LogHandler(this.OnLogMethod);
                _cameras[i].initCamera();
                // Only responding cameras are counted, but all of them stay in the array, so
                // camera numbers keep matching the IP order.
                if (_cameras[i].CamExist)
                {
                    numCams++;
                }
            }
            return numCams;
        }

        /// <summary>
        /// Inquires the specified cam num.
        /// </summary>
        /// <param name="camNum">The cam num.</param>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        protected override string[] Inquiry(int camNum, string[] msg)
        {
            // camNum is 1-based. A value of 0 or above ipCount throws IndexOutOfRangeException.
            string[] ret = _cameras[camNum - 1].SendRequest(msg, true, 2);
            OnLogMethod(string.Format("[{0}] Response: {1}, to CMD: [{2}]", _cameras[camNum - 1], ret[0], string.Join(",", msg)), LogMessageType.Rx);
            return ret;
        }

        /// <summary>
        /// Sends the change position command.
        /// </summary>
        /// <param name="camNum">The cam num.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="wait">if set to <c>true</c> [wait].</param>
        /// <param name="panVal">The pan value.</param>
        /// <param name="tiltVal">The tilt value.</param>
        /// <returns></returns>
        protected override bool SendChangePositionCommand(int camNum, string[] msg, bool wait, int panVal, int tiltVal)
        {
            // This overwrites slots 3 and 4 of the caller's array in place, so msg needs at least
            // five entries. Values are written as four uppercase hex digits, e.g. 32768 -> "8000",
            // 255 -> "00FF". Staying within 0..65535 keeps the field at four digits.
            msg[3] = panVal.ToString("X4");
            msg[4] = tiltVal.ToString("X4");
            bool success = _cameras[camNum - 1].SendCommand(msg, false, 0);
            OnLogMethod(string.Format("[{0}] Result: {1}, to CMD: [{2}]", _cameras[camNum - 1], success, string.Join(",", msg)), LogMessageType.Rx);
            return success;
        }

        /// <summary>
        /// Sends the change zoom command.
        /// </summary>
        /// <param name="camNum">The cam num.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="wait">if set to <c>true</c> [wait].</param>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        protected override bool SendChangeZoomCommand(int camNum, string[] msg, bool wait, ushort level)
        {
            // Zoom is written as three hex digits, e.g. 1365 -> "555". Levels above 4095 produce
            // four digits.
            msg[3] = level.ToString("X3");
            bool success = _cameras[camNum - 1].SendCommand(msg, false, 0);
            OnLogMethod(string.Format("[{0}] Result: {1}, to CMD: [{2}]", _cameras[camNum - 1], success, string.Join(",", msg)), LogMessageType.Rx);
            return success;
        }

        /// <summary>
        /// Sends the command.
        /// </summary>
        /// <param name="camNum">The cam num.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="wait">if set to <c>true</c> [wait].</param>
        /// <returns></returns>
        protected override bool SendCommand(int camNum, string[] msg, bool wait, int allowedRetries = 0, bool longTimeout = false)
        {
            // This is the only send path here that passes wait, allowedRetries and longTimeout
            // through to the camera.
            bool success = _cameras[camNum - 1].SendCommand(msg, wait, allowedRetries, longTimeout);
            OnLogMethod(string.Format("[{0}] Result: {1}, to CMD: [{2}]", _cameras[camNum - 1], success, string.Join(",", msg)), LogMessageType.Rx);
            return success;
        }
    }
}
