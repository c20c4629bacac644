/*
 * Drives a set of cameras by building string-array commands and passing them to transport methods
 * that subclasses implement. Each public control fetches a message template from Commands, patches
 * parameter slots (mostly index 3), logs it through the Log event and hands it to SendCommand,
 * SendChangePositionCommand or SendChangeZoomCommand. Getters send an inquiry and parse the first
 * reply element; a reply of "1" is treated as failure, logged, and replaced by a fallback value.
 * Per-camera state lives in _cameras, addressed by 1-based camera number minus one, and caches
 * exposure mode, focus mode, brightness, zoom, focus and position, so some getters answer without
 * asking the camera. Speed fields are shared by all cameras and are briefly overridden and
 * restored by the speed-taking PanTiltAbs overload.
 */
using System;
using System.Linq;


namespace Elrofen.Cameras.Web.AwDriver
{
    public abstract class AwCameras : ICameraControl
    {
        /// <summary>
        /// The constructor always overwrites the field initializer of _comMode, so the mode passed
        /// in here is the one in effect until CommunicationMode is set.
        /// </summary>
        public AwCameras(CameraType comMode) {
            _comMode = comMode;
        }

        public event CameraControl.LogHandler Log;

        /// <summary>
        /// Raises Log with the message and its direction or error type; does nothing when no
        /// handler is attached.
        /// </summary>
        protected void OnLog(string message, LogMessageType type)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            CameraControl.LogHandler handler = Log;
            if (handler != null)
                handler(message, type);
        }
        
        protected CameraType _comMode = CameraType.AW_UEXX;

        /// <summary>
        /// Indexed by camera number minus one, so camera 1 is _cameras[0]; every per-camera method
        /// relies on this array being populated before it is called, and a number outside 1..length
        /// throws IndexOutOfRangeException.
        /// </summary>
        protected AwCamera[] _cameras;
        protected int numCams;
        protected bool broadcast = false;

        /// <summary>
        /// Pan and tilt speeds here are on a 1..24 scale, matching fastestPanSpeed and
        /// fastestTiltSpeed; zoomSpeed is on a 0..7 scale used by ZoomTele and ZoomWide.
        /// </summary>
        protected bool waitcompletion = true;
        protected byte panSpeed = 24;
        protected byte tiltSpeed = 24;
        protected byte panSlowSpeed = 3;
        protected byte tiltSlowSpeed = 3;
        protected byte panChangePosSpeed = 9;
        protected byte tiltChangePosSpeed = 9;
        protected byte zoomSpeed = 4;
        /// <summary>
        /// maxIris and maxGain set the ends of the brightness mapping shared by getBrightness,
        /// setBrightness and setManualmode.
        /// </summary>
        protected ushort maxGain = 36;
        protected ushort maxIris = 99;
        /// <summary>
        /// One saved brightness for all cameras, written by setShutterMax and consumed by
        /// setShutterMin, so those calls must be paired per camera and not interleaved across
        /// cameras.
        /// </summary>
        protected ushort prevBrightness = 0;

        protected byte fastestPanSpeed = 24;
        protected byte fastestTiltSpeed = 24;

        protected object _lock = new object();
       
        #region Communication Interface

        public CameraType CommunicationMode
        {
            get
            {
                return _comMode;
            }
            set
            {
                _comMode = value;
            }
        }

        public int NumberofCams => numCams;

        /// <summary>
        /// Transport contract for subclasses: Inquiry returns the reply elements, and every getter
        /// below reads only element 0. The position and zoom variants receive the target values
        /// separately from the message.
        /// </summary>
        protected abstract string[] Inquiry(int camNum, string[] msg); 
        protected abstract bool SendCommand(int camNum, string[] msg, bool wait, int allowedRetries = 0, bool longTimeout = false);
        protected abstract bool SendChangePositionCommand(int camNum, string[] msg, bool wait, int panVal, int tiltVal);
        protected abstract bool SendChangeZoomCommand(int camNum, string[] msg, bool wait, ushort level);
        /// <summary>
        /// Logs the command (camera number 8 is logged without a camera prefix), then sends it with
        /// wait set to true and no retries.
        /// </summary>
        protected void SendCommand(int camNum, AwCommands cmd, bool longTimeout = false)
        {
            if (camNum == 8)
                OnLog(String.Format("{0}", cmd), LogMessageType.Tx);
            else
                OnLog(String.Format("Camera {0} {1}", camNum, cmd), LogMessageType.Tx); 
            
            string[] msg = Commands.getMessage(cmd);
            SendCommand(camNum, msg, true, 0, longTimeout);
            
        }

        /// <summary>
        /// Same logging as the overload above, but sends with wait set to false.
        /// </summary>
        private void SendCommandQuiet(int camNum, AwCommands cmd)
        {
            if (camNum == 8)
                OnLog(String.Format("{0}", cmd), LogMessageType.Tx);
            else
                OnLog(String.Format("Camera {0} {1}", camNum, cmd), LogMessageType.Tx);
            string[] msg = Commands.getMessage(cmd);
            SendCommand(camNum, msg, false ,0);
        }


        /// <summary>
        /// Builds an inquiry message from the inquiry code, logs it and returns the raw reply from
        /// the subclass transport.
        /// </summary>
        private string[] Inq(int camNum, CameraInquiryCodeExtended cmd) {
            OnLog(String.Format("Camera {0} {1}", camNum, cmd), LogMessageType.Tx);

            string[] msg = Commands.getInqMsg(cmd);
            return Inquiry(camNum, msg);
        }

        /// <summary>
        /// Returning dynamic lets each getter return its own fallback type: the runtime converts it
        /// to the caller's return type, which is why callers pass typed defaults such as (ushort)0.
        /// </summary>
        private dynamic InquiryFailed(int camNum, string inquiry, object defaultValue)
        {
            OnLog(String.Format("Cam {0} {1} inquiry failed", camNum, inquiry), LogMessageType.RxError);
            return defaultValue;
        }

        public abstract void CloseCameras();
        public abstract int InitCameras();

        /// <summary>
        /// Spins for up to 6000 ms until the camera's CheckPosition, CheckZoom and CheckFocus flags
        /// are all true. Those flags are set by PanTiltAbs, setZoom and setFocus; camera is
        /// 1-based.
        /// </summary>
        public void WaitForChange(int camera)
        {
            long ticks;
            TimeSpan ts;
            
            DateTime dt = DateTime.Now;
            ticks = dt.Ticks;
            ts = TimeSpan.FromMilliseconds(6000);
            do
            {
                // Setting ts to zero ends the loop on the next test and also marks success for the
                // check after the loop.
                if (_cameras[camera-1].CheckPosition && _cameras[camera-1].CheckZoom && _cameras[camera-1].CheckFocus)
                    ts = TimeSpan.Zero;
                dt = DateTime.Now;
            } while ((dt.Ticks - ticks) < ts.Ticks);

            // A non-zero ts means the flags never all became true within the window, so the
            // current flag states are logged as an error.
            if (ts.Ticks != 0)
            {
                OnLog(String.Format("Camera {0} failed to move to final position within 6 secs. Check Position: {1} Check Zoom: {2} Check Focus: {3}",
                    camera, _cameras[camera-1].CheckPosition, _cameras[camera-1].CheckZoom, _cameras[camera-1].CheckFocus), LogMessageType.RxError);
            }
        }

        #endregion
        #region Common Camera Controls

        /// <summary>
        /// The cached Power flag is set before sending, so it reflects the requested state whatever
        /// the send returns.
        /// </summary>
        public virtual void setPower(int CamNum, bool power, bool wait)
        {
            _cameras[CamNum-1].Power = power;
            if (power)
                SendCommand(CamNum, Commands.getMessage(AwCommands.CamPowerOn), wait);
            else
                SendCommand(CamNum, Commands.getMessage(AwCommands.CamPowerOff), wait);
        }

        /// <summary>
        /// The value is tenths of the fastest speed with integer truncation; for example 3 gives
        /// 24*3/10 = 7 and 10 gives 24.
        /// </summary>
        public void SetChangeCamSpeeds(int value)
        {
            panChangePosSpeed = (byte)((fastestPanSpeed * value) / 10);
            tiltChangePosSpeed = (byte)((fastestTiltSpeed * value) / 10);
        }
        public void SetFastCamSpeeds(int value)
        {
            panSpeed = (byte)((fastestPanSpeed * value) / 10);
            tiltSpeed = (byte)((fastestTiltSpeed * value) / 10);
        }
        public void SetSlowCamSpeeds(int value)
        {
            panSlowSpeed = (byte)((fastestPanSpeed * value) / 10);
            tiltSlowSpeed = (byte)((fastestTiltSpeed * value) / 10);
        }
        /// <summary>
        /// Applies the mode to cameras 1 through numCams in order.
        /// </summary>
        public void setAllExposureMode(AEMode mode)
        {
            for (int i = 0; i < numCams; i++)
            {
                setExposureMode(i+1, mode);
            }
        }
        /// <summary>
        /// setFocusMode skips any camera whose cached focus mode is already Auto, so those cameras
        /// receive no command.
        /// </summary>
        public void setAllAutoFocusMode()
        {
            for (int i = 0; i < numCams; i++)
            {
                setFocusMode(i+1, FocusMode.Auto);
            }
        }

        /// <summary>
        /// Returns the camera state object boxed as object; callers must cast it to use it.
        /// </summary>
        public object Cam(int num)
        {
            return _cameras[num - 1];      
        }

        public bool WaitForCompletion { get => waitcompletion; set => waitcompletion = value; }
        public byte ZoomSpeed { get => zoomSpeed; set => zoomSpeed = value; }
        public bool BroadCast { get => broadcast; set => broadcast = value; }
        public byte PanSpeed { get => panSpeed; set => panSpeed = value; }
        public byte TiltSpeed { get => tiltSpeed; set => tiltSpeed = value; }

        /// <summary>
        /// Reply "1" is treated as failure and yields false; reply "0" yields true; any other reply
        /// yields false and is logged as received.
        /// </summary>
        public bool getPower(int CamNum)
        {
            string[] msgRes = Inq(CamNum, CameraInquiryCodeExtended.CamPowerInq);

            if (msgRes[0] == "1")
            {
                return InquiryFailed(CamNum, "power", false);
            }
            else if (msgRes[0] == "0")
            {
                OnLog(String.Format("Cam {0} {1}", CamNum, msgRes[0]), LogMessageType.Rx);
                return true;
            }
            else
            {
                OnLog(String.Format("Cam {0} {1}", CamNum, msgRes[0]), LogMessageType.Rx);
                return false;
            }
        }

        /// <summary>
        /// Queries only when the cached mode is None; once a mode is cached it is returned without
        /// contacting the camera until something else changes it.
        /// </summary>
        public AEMode getExposureMode(int CamNum)
        {
            AEMode irisMode = AEMode.None;
            AEMode gainMode = AEMode.None;
            
            if (_cameras[CamNum - 1].ExposureMode == AEMode.None)
            {
                
                // Iris reply "0" means Manual and any other non-failure reply means Auto.
                string[] msgRes = Inq(CamNum, CameraInquiryCodeExtended.CamIrisModeInq);

                if (msgRes[0] == "1")
                {
                    return InquiryFailed(CamNum, "iris mode", _cameras[CamNum - 1].ExposureMode);
                }
                else if (msgRes[0] == "0")
                {
                    irisMode = AEMode.Manual;
                }
                else
                {
                    irisMode = AEMode.Auto;
                }

                // Gain reply "584" means Auto and any other non-failure reply means Manual; a
                // failure on either inquiry returns the cached None without storing anything.
                msgRes = Inq(CamNum, CameraInquiryCodeExtended.CamGainPosInq);



                if (msgRes[0] == "1")
                {
                    return InquiryFailed(CamNum, "gain mode", _cameras[CamNum - 1].ExposureMode);
                }
                else if (msgRes[0] == "584")
                {
                    gainMode = AEMode.Auto;
                }
                else
                {
                    gainMode = AEMode.Manual;
                }


                 
                // The result is Auto only when both the iris mode and the gain mode are Auto.
                // Any mix is reported as Manual.
                _cameras[CamNum - 1].ExposureMode = (irisMode == AEMode.Auto && gainMode == AEMode.Auto) ? AEMode.Auto : AEMode.Manual;

                OnLog(String.Format("Cam {0} Autoxposure manual = {1}", CamNum, _cameras[CamNum - 1].ExposureMode), LogMessageType.Rx);

                return _cameras[CamNum - 1].ExposureMode;


            }
            else
            {
                return _cameras[CamNum - 1].ExposureMode;
            }


        }

        /// <summary>
        /// Returns the cached brightness when non-zero; otherwise derives a 1..50 value from live
        /// iris and gain without caching it. Example: iris 99 (at maxIris) with gain 18 gives 34 +
        /// 18/36*16 = 42; iris 49 gives 49/99*33 + 1 = 17.33, truncated to 17.
        /// </summary>
        public int getBrightness(int camNum)
        {
            if (_cameras[camNum - 1].Brightness == 0)
            {
                int result = 0;
                ushort iris = getIris(camNum);
                ushort gain = getGain(camNum);

                if (iris >= maxIris)
                {
                    //we're in gain 
                    result = (int)Math.Max(1, 34 + ((double)gain / maxGain) * 16);
                }
                else
                {
                    //we're in iris
                    result = (int)Math.Max(1, ((double)iris / maxIris * 33) + 1);

                }
                return result;
            }
            else
                return _cameras[camNum-1].Brightness;
        }
        /// <summary>
        /// Acts only when the cached exposure mode is Manual, otherwise nothing is sent or cached.
        /// Levels up to max drive the iris with zero gain; higher levels hold the iris at maxIris
        /// and raise the gain.
        /// </summary>
        public void setBrightness(int camNum, ushort level)
        {

            if (_cameras[camNum-1].ExposureMode == AEMode.Manual)
            {

                string[] msg;
                // With maxIris 99 and maxGain 36, max is round(4851/135) + 1 = 36 + 1 = 37, so the
                // gain range starts at ssmax 38.
                ushort max = (ushort)(Math.Round((double)(maxIris * 49) / (maxIris + maxGain))+1);
                ushort ssmax = (ushort)(max + 1);
                ushort iris, gain;


                // Example: level 20 gives iris (19*99)/36 = 52.25, truncated to 52; level 44 gives
                // iris 99 and gain (6*36)/12 = 18; level 50 gives gain 36.
                if (level == 1)
                {
                    iris = 1;
                    gain = 0;
                }
                else if (level <= max)
                {
                    iris = ConvertToRange(level, 1, max, 0, maxIris);
                    gain = 0;
                }
                else //max Brightness
                {
                    iris = maxIris;
                    gain = ConvertToRange(level, ssmax, 50, 0, maxGain);
                }

                //set the iris value
                msg = Commands.getMessage(AwCommands.CamIrisDirect);
                // The iris is sent as two lowercase hex digits, so 99 goes out as "63".
                msg[3] = iris.ToString("x2");
                SendCommand(camNum, msg, false);

                //set the gain value
                msg = Commands.getMessage(AwCommands.CamGainDirect);
                // Gain is offset by 8 before sending, the inverse of the 8 that getGain subtracts;
                // gain 18 goes out as "1a".
                msg[3] = (gain + 8).ToString("x2");
                SendCommand(camNum, msg, false);

                // Caching the level makes getBrightness return it from now on without querying the
                // camera.
                _cameras[camNum-1].Brightness = level;
                
            }
        }

        /// <summary>
        /// Linear map of level from [ss, se] onto [ts, te], truncated by the ushort cast. Example:
        /// level 20 on [1, 37] to [0, 99] gives 19*99/36 = 52.25, so 52.
        /// </summary>
        ushort ConvertToRange(ushort level, ushort ss, ushort se, ushort ts, ushort te)
        {
            int x = ((level - ss) * (te - ts));
            double a = (double)x / (se - ss);
            double c = a + ts;
            return (ushort)c;
        }

        /// <summary>
        /// AEMode.None is ignored. Otherwise the gain-slot command and the iris-mode command are
        /// both sent without waiting, and only then is the mode cached.
        /// </summary>
        public void setExposureMode(int camNum, AEMode mode)
        {

            if (mode != AEMode.None)
            {
                string[] msg = Commands.getMessage(AwCommands.CamGainDirect);

                
                msg[3] = (mode == AEMode.Auto ? "584" : "160");

                

                SendCommand(camNum, msg, false);

                msg = Commands.getMessage(AwCommands.CamAEIris);

                // The iris-mode value here is chosen by the same Auto test as the gain value
                // above. Both commands are sent so that iris and gain always switch together.
                msg[3] = (mode == AEMode.Auto ? "3151" : "3159");

                SendCommand(camNum, msg, false);

                OnLog(String.Format("Cam {0} Set Autoxposure manual = {1}", camNum, mode), LogMessageType.Tx);

                _cameras[camNum-1].ExposureMode = mode;
            }
        }

        /// <summary>
        /// Switches to Manual, reads back iris and gain, and derives brightness with the same 1..50
        /// formula as getBrightness. Unlike getBrightness, it caches the result, so later
        /// getBrightness calls return it without querying.
        /// </summary>
        public int setManualmode(int camNum)
        {
           

            setExposureMode(camNum, AEMode.Manual);
            _cameras[camNum-1].ExposureMode = AEMode.Manual;

            ushort iris = getIris(camNum);
            ushort gain = getGain(camNum);
            
            int result;
            if (iris >= maxIris)
            {
                //we're in gain 
                result = (int)Math.Max(1, 34 + ((double)gain / maxGain) * 16);
            }
            else
            {
                //we're in iris
                result = (int)Math.Max(1, ((double)iris / maxIris * 33) + 1);
               
            }

            return  _cameras[camNum-1].Brightness = (ushort)result;
        }

        /// <summary>
        /// Queries only while the cached mode is None. A parsed value of 1 maps to Auto and any
        /// other integer to Manual; a non-numeric reply leaves the cache at None, so the next call
        /// queries again.
        /// </summary>
        public FocusMode getFocusMode(int CamNum)
        {
            if (_cameras[CamNum-1].FocusMode == FocusMode.None)
            {
                string[] msgRes = Inq(CamNum, CameraInquiryCodeExtended.CamFocusModeInq);

                if (msgRes[0] == "1")
                {
                    return InquiryFailed(CamNum, "focus mode", _cameras[CamNum-1].FocusMode);
                }
                else if (int.TryParse(msgRes[0], out int value))
                {
                    _cameras[CamNum-1].FocusMode = value == 1 ? FocusMode.Auto : FocusMode.Manual;
                }
                else
                {
                    OnLog("Parse returned false", LogMessageType.RxError);
                }
                OnLog(String.Format("Cam {0} Focus manual = {1}", CamNum, _cameras[CamNum-1].FocusMode), LogMessageType.Rx);

                
            }
            
            return _cameras[CamNum-1].FocusMode;
        }
        /// <summary>
        /// The cache is checked first and updated before sending, so repeating a mode the cache
        /// already holds sends nothing.
        /// </summary>
        public void setFocusMode(int camNum, FocusMode mode)
        {
            if (_cameras[camNum-1].FocusMode == mode)
                return;
            _cameras[camNum-1].FocusMode = mode;
            switch (mode)
            {
                case FocusMode.Manual:

                    SendCommand(camNum, AwCommands.CamFocusManualOn);

                    break;
                case FocusMode.Auto:

                    SendCommand(camNum, AwCommands.CamFocusAutoOn);

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Drops the first three reply characters and parses the rest as hex into the cached Focus;
        /// a non-hex remainder throws FormatException.
        /// </summary>
        public ushort getFocus(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamFocusPosInq);

            if (msgRes[0] == "1")
            {
                return InquiryFailed(camNum, "focus", _cameras[camNum-1].Focus);
            }
            _cameras[camNum-1].Focus = ushort.Parse(msgRes[0].Substring(3), System.Globalization.NumberStyles.HexNumber);
            OnLog(String.Format("Cam {0} focus level - {1}", camNum, _cameras[camNum-1].Focus), LogMessageType.Rx);
            return _cameras[camNum-1].Focus;
        }
        /// <summary>
        /// Clamps the level to the camera's FocusMin..FocusMax before anything else. CheckFocus is
        /// true when the target equals the cached focus or the cache is 0, so WaitForChange sees no
        /// focus move pending. The level goes out as four hex digits, for example 1000 as "03e8".
        /// </summary>
        public virtual void setFocus(int camNum, ushort level)
        {
            _cameras[camNum - 1].OnAbsMove = true;

            if (level > _cameras[camNum - 1].FocusMax)
                level = (ushort)_cameras[camNum - 1].FocusMax;
            if (level < _cameras[camNum - 1].FocusMin)
                level = (ushort)_cameras[camNum - 1].FocusMin;
            if (_cameras[camNum - 1].Focus == level || _cameras[camNum - 1].Focus == 0)
                _cameras[camNum - 1].CheckFocus = true;
            else
                _cameras[camNum - 1].CheckFocus = false;
            _cameras[camNum - 1].Focus = level;
            string[] msg = Commands.getMessage(AwCommands.CamFocusDirect);
            msg[3] = level.ToString("x4");
            OnLog(String.Format("Cam {0} Set {1} = {2}", camNum, AwCommands.CamFocusDirect, level), LogMessageType.Tx);
            SendCommand(camNum, msg, false);
        }
        /// <summary>
        /// Clearing OnAbsMove marks the camera as no longer in an absolute move; each manual focus,
        /// zoom and move command below does the same.
        /// </summary>
        public void FocusStop(int camNum)
        {
            _cameras[camNum - 1].OnAbsMove = false;
            string[] msg = Commands.getMessage(AwCommands.CamFocusStop);
            SendCommand(camNum, msg, false);
        }
        public void FocusNear(int camNum)
        {
            _cameras[camNum - 1].OnAbsMove = false;
            string[] msg = Commands.getMessage(AwCommands.CamFocusNear);
            // The near and far commands carry fixed speed values, "81" here and "95" in FocusFar.
            msg[3] = "81";
            OnLog(String.Format("Cam {0} {1}", camNum, AwCommands.CamFocusNear), LogMessageType.Tx);
            
            SendCommand(camNum, msg, false);
        }
        public void FocusFar(int camNum)
        {
            _cameras[camNum - 1].OnAbsMove = false;
            string[] msg = Commands.getMessage(AwCommands.CamFocusFar);
            msg[3] = "95";
            OnLog(String.Format("Cam {0} {1}", camNum, AwCommands.CamFocusFar), LogMessageType.Tx);
            SendCommand(camNum, msg, false);
        }

        /// <summary>
        /// Same parsing as getFocus: skips three characters, parses the rest as hex and caches it
        /// in Zoom.
        /// </summary>
        public ushort getZoom(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamZoomPosInq);

            if (msgRes[0] == "1")
            {
                return InquiryFailed(camNum, "zoom", _cameras[camNum-1].Zoom);
            }
            _cameras[camNum-1].Zoom = ushort.Parse(msgRes[0].Substring(3), System.Globalization.NumberStyles.HexNumber);
            OnLog(String.Format("Cam {0} recv zoom level - {1}", camNum, _cameras[camNum-1].Zoom), LogMessageType.Rx);
            return _cameras[camNum-1].Zoom;
        }
        /// <summary>
        /// Skips four characters, parses hex and subtracts the 8 offset that setBrightness adds, so
        /// a hex value of 1a yields 18; failure yields 0.
        /// </summary>
        public ushort getGain(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamGainPosInq);
            if (msgRes[0] == "1")
            {
                return InquiryFailed(camNum, "gain", (ushort)0);
            }
            ushort gain = (ushort)(ushort.Parse(msgRes[0].Substring(4), System.Globalization.NumberStyles.HexNumber) - 8);
            OnLog(String.Format("Cam {0} recv Gain level - {1}", camNum, gain), LogMessageType.Rx);
            return gain;

        }
        /// <summary>
        /// Skips two characters and parses the rest as a decimal number; failure yields 0.
        /// </summary>
        public ushort getIris(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamIrisPosInq);

            if (msgRes[0] == "1")
            {
                return InquiryFailed(camNum, "iris", (ushort)0);
            }
            ushort iris = ushort.Parse(msgRes[0].Substring(2));
            OnLog(String.Format("Cam {0} recv Iris level to - {1}", camNum, iris), LogMessageType.Rx);
            return iris;

        }
        public ushort getRampCurveInqCanon(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamRampCurveInq);

            return 0;
        }

        /// <summary>
        /// Pan is the four hex digits starting at character 3 and tilt the four starting at
        /// character 7. They are cached raw in Xpos and Ypos, in the same encoding PanTiltAbs
        /// writes.
        /// </summary>
        public int[] getPosition(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamPanTiltPosInq);

            if (msgRes[0] == "1")
            {
                return InquiryFailed(camNum, "position", new int[] { _cameras[camNum - 1].Xpos, _cameras[camNum - 1].Ypos });
            }
            int[] result = new int[] { int.Parse(msgRes[0].Substring(3,4), System.Globalization.NumberStyles.HexNumber), int.Parse(msgRes[0].Substring(7, 4), System.Globalization.NumberStyles.HexNumber) };
            _cameras[camNum - 1].Xpos = result[0];
            _cameras[camNum-1].Ypos = result[1];

            OnLog(String.Format("Cam {0} position as {1}, {2}", camNum, result[0], result[1]), LogMessageType.Rx);
            return result;
        }
        /// <summary>
        /// sets zoom to level
        /// </summary>
        /// <param name="camNum">camera number</param>
        /// <param name="level">zoom level</param>
        public virtual void setZoom(int camNum, ushort level)
        {
            // Marks an absolute move, clamps to ZoomMin..ZoomMax, then sets CheckZoom by the same
            // rule setFocus uses: true when the target equals the cached zoom or the cache is 0.
            _cameras[camNum - 1].OnAbsMove = true;

            if (level > _cameras[camNum - 1].ZoomMax)
                level = (ushort)_cameras[camNum - 1].ZoomMax;
            else if (level < _cameras[camNum - 1].ZoomMin)
                level = (ushort)_cameras[camNum - 1].ZoomMin;

            if (_cameras[camNum - 1].Zoom == level || _cameras[camNum - 1].Zoom == 0)
                _cameras[camNum - 1].CheckZoom = true;
            else
                _cameras[camNum - 1].CheckZoom = false;
            _cameras[camNum - 1].Zoom = level;
            string[] msg = Commands.getMessage( AwCommands.CamZoomDirect);
            OnLog(String.Format("Cam {0} Set {1} = {2}", camNum, AwCommands.CamZoomDirect, level), LogMessageType.Tx);
            // The level is passed to the subclass separately rather than written into msg, and
            // this call waits, unlike setFocus.
            SendChangeZoomCommand(camNum, msg, true, level);
        }

        /// <summary>
        /// Saves the current brightness and drops to level 1; setBrightness only acts while the
        /// exposure mode is Manual.
        /// </summary>
        public void setShutterMax(int camNum)
        {
            prevBrightness = _cameras[camNum - 1].Brightness;
            setBrightness(camNum, 1);
        }

        /// <summary>
        /// With no saved value, this falls back to Auto exposure; otherwise it restores the saved
        /// level and clears it, so a second call goes the Auto route.
        /// </summary>
        public void setShutterMin(int camNum)
        {
            if (prevBrightness == 0)
            {
                setExposureMode(camNum, AEMode.Auto);
            }
            else
            {
                setBrightness(camNum, prevBrightness);
                prevBrightness = 0;
            }
            
        }
        #endregion
        #region Zoom Controls

        public void ZoomStop(int camNum)
        {
            _cameras[camNum - 1].OnAbsMove = false;
            SendCommandQuiet(camNum, AwCommands.CamZoomStop);
        }
     
        public void ZoomTele(int camNum)
        {
            _cameras[camNum-1].OnAbsMove = false;
            // A zoomSpeed above 7 is clamped to 7 and stored back, so the property keeps the
            // corrected value.
            if (zoomSpeed < 0 || zoomSpeed > 7)
            {
                zoomSpeed = 7;
            }


            string[] msg = Commands.getMessage(AwCommands.CamZoomTeleV);
            // zoomSpeed 0..7 maps to 50..99 using integer division. For example, 7 gives 50 +
            // 693/7/2 = 50 + 49 = 99, which is sent as "99".
            msg[3] = (50+zoomSpeed*99/7/2).ToString("00");
            OnLog(String.Format("Cam {0} Set {1} = {2}", camNum, AwCommands.CamZoomTeleV, zoomSpeed), LogMessageType.Tx);

            SendCommand(camNum, msg, false);

        }
        public void BrightnessUp(int camNum)
        {
            SendCommand(camNum, AwCommands.CamBrightUp);
        }
        public void BrightnessDown(int camNum)
        {
            SendCommand(camNum, AwCommands.CamBrightDown);
        }
        public void BrightnessReset(int camNum)
        {
            SendCommand(camNum, AwCommands.CamBrightReset);
        }

        /// <summary>
        /// Unlike the parameterless overload, an out-of-range speed sends nothing, though OnAbsMove
        /// has already been cleared.
        /// </summary>
        public void ZoomTele(int camNum, byte speed)
        {
            _cameras[camNum-1].OnAbsMove = false;
            if (speed < 0 || speed > 7)
            {
                return;
            }


            string[] msg = Commands.getMessage(AwCommands.CamZoomTeleV);
            msg[3] = (50 + speed * 99 / 7 / 2).ToString("00");
            OnLog(String.Format("Cam {0} Set {1} = {2}", camNum, AwCommands.CamZoomTeleV, speed), LogMessageType.Tx);

            SendCommand(camNum, msg, false);
        }
        public void ZoomWide(int camNum)
        {
            _cameras[camNum-1].OnAbsMove = false;
            if (zoomSpeed < 0 || zoomSpeed > 7)
            {
                zoomSpeed = 7;
            }


            string[] msg = Commands.getMessage(AwCommands.CamZoomWideV);
            // Mirrors the tele mapping downwards from 50.5, truncating: speed 0 gives 50 ("50"),
            // speed 3 gives 50.5 - 21 = 29.5 so "29", and speed 7 gives 1.5 so "01".
            msg[3] = ((int)(50.5 - zoomSpeed * 99 / 7 / 2)).ToString("00");
            OnLog(String.Format("Cam {0} Set {1} = {2}", camNum, AwCommands.CamZoomWideV, zoomSpeed), LogMessageType.Tx);

            SendCommand(camNum, msg, false);
        }

        public void ZoomWide(int camNum, byte speed)
        {
            _cameras[camNum-1].OnAbsMove = false;
            if (speed < 0 || speed > 7)
            {
                return;
            }


            string[] msg = Commands.getMessage(AwCommands.CamZoomWideV);
            msg[3] = ((int)(50.5 - speed * 99 / 7 / 2)).ToString("00");
            OnLog(String.Format("Cam {0} Set {1} = {2}", camNum, AwCommands.CamZoomWideV, speed), LogMessageType.Tx);

            SendCommand(camNum, msg, false);
        }

        /// <summary>
        /// Speed 7 is the top of the 0..7 range both zoom overloads accept.
        /// </summary>
        public void ZoomWideFast(int camNum)
        {
            ZoomWide(camNum, 0x7);
        }

        public void ZoomTeleFast(int camNum)
        {
            ZoomTele(camNum, 0x07);
        }
        #endregion
        #region PanTilt Controls

        /// <summary>
        /// Clamps both speeds to 1..24, swaps them into the shared fields for the virtual
        /// three-argument call, and restores the previous values afterwards, so an override of
        /// PanTiltAbs sees the swapped speeds.
        /// </summary>
        public void PanTiltAbs(int camNum, int panVal, int tiltVal, byte PanSpeed, byte TiltSpeed)
        {
            if (PanSpeed < 1)
                PanSpeed = 1;
            if (PanSpeed > 24)
                PanSpeed = 24;
            if (TiltSpeed < 1)
                TiltSpeed = 1;
            if (TiltSpeed > 24)
                TiltSpeed = 24;

            byte oldPan = panSpeed;
            byte oldTilt = tiltSpeed;
            panSpeed = PanSpeed;
            tiltSpeed = TiltSpeed;
            PanTiltAbs(camNum, panVal, tiltVal);
            panSpeed = oldPan;
            tiltSpeed = oldTilt;
        }
        /// <summary>
        /// Moves at the change-position speeds set by SetChangeCamSpeeds, clamped to 1..24 by the
        /// overload it calls.
        /// </summary>
        public void PanTiltAbsChangeSpeed(int camNum, int panVal, int tiltVal)
        {
            byte oldPan = panSpeed;
            byte oldTilt = tiltSpeed;
            PanTiltAbs(camNum, panVal, tiltVal, panChangePosSpeed, tiltChangePosSpeed);
            panSpeed = oldPan;
            tiltSpeed = oldTilt;
        }
        /// <summary>
        /// Moves at fastestPanSpeed and fastestTiltSpeed, both 24 as initialised, which is the top
        /// of the clamped range.
        /// </summary>
        public void PanTiltAbsFast(int camNum, int panVal, int tiltVal)
        {
            byte oldPan = panSpeed;
            byte oldTilt = tiltSpeed;
            PanTiltAbs(camNum, panVal, tiltVal, fastestPanSpeed, fastestTiltSpeed);
            panSpeed = oldPan;
            tiltSpeed = oldTilt;
        }

        public virtual void PanTiltAbs(int camNum, int panVal, int tiltVal)
        {
            // Builds the speed slots, clamps the target to ±CameraMaxX and ±CameraMaxY, encodes
            // it, updates the cached goal and the CheckPosition flag, then sends through the
            // subclass with wait set.
            _cameras[camNum-1].OnAbsMove = true;

            int panGoal, tiltGoal;

            string[] msg = Commands.getMessage(AwCommands.CamPTDAbsPos);
            int maxPosition;
            
            // The average of the two speeds is scaled from 1..24 to 0..29. For example, 24 gives
            // 24*30/24 - 1 = 29 ("1d") and 9 gives 11 - 1 = 10. msg[6] is 2 only for scaled speeds
            // 20..29, and 1 otherwise, sent as one digit.
            int speed = ((panSpeed + tiltSpeed) / 2) * 30 / 24 - 1;
            msg[5] = speed.ToString("x2");
            msg[6] = (speed / 10 == 2 ? 2 : 1).ToString();

            // After these clamps the Math.Abs checks below find the values already in range.
            if (panVal < -_cameras[camNum-1].CameraMaxX) panVal = -_cameras[camNum-1].CameraMaxX;
            if (panVal > _cameras[camNum-1].CameraMaxX) panVal = _cameras[camNum-1].CameraMaxX;

            if (tiltVal < -_cameras[camNum-1].CameraMaxY) tiltVal = -_cameras[camNum-1].CameraMaxY;
            if (tiltVal > _cameras[camNum-1].CameraMaxY) tiltVal = _cameras[camNum-1].CameraMaxY;

            if (Math.Abs(panVal) > _cameras[camNum-1].CameraMaxX)
                panVal = _cameras[camNum-1].CameraMaxX * Math.Sign(panVal);
            if (Math.Abs(tiltVal) > _cameras[camNum-1].CameraMaxY)
                tiltVal = _cameras[camNum-1].CameraMaxY * Math.Sign(tiltVal);



            // A negative target is encoded as 0xFFFF minus its magnitude, so -100 becomes 65435;
            // zero and positive values pass through unchanged.
            maxPosition = 0xFFFF;

            if (panVal < 0)
            {
                panGoal = maxPosition - Math.Abs(panVal);
            }
            else
            {
                panGoal = panVal;
            }

            if (tiltVal < 0)
            {
                tiltGoal = maxPosition - Math.Abs(tiltVal);
            }
            else
            {
                tiltGoal = tiltVal;
            }

            // CheckPosition is true when the goal matches the cached position or the cache is at
            // 0,0, so WaitForChange sees no move pending in those cases. The cache then holds the
            // encoded goal.
            if ((_cameras[camNum-1].Xpos == panGoal && _cameras[camNum-1].Ypos == tiltGoal) || (_cameras[camNum-1].Xpos == 0 && _cameras[camNum-1].Ypos == 0))
                _cameras[camNum-1].CheckPosition = true;
            else
                _cameras[camNum-1].CheckPosition = false;
            _cameras[camNum-1].Xpos = panGoal;
            _cameras[camNum-1].Ypos = tiltGoal;

            OnLog(String.Format("Cam {0} Set {1} pan = {2} tilt = {3} panSpeed {4} tiltSpeed {5}", new object[]{ camNum, AwCommands.CamPTDAbsPos, panVal, tiltVal, panSpeed, tiltSpeed }), LogMessageType.Tx);

            SendChangePositionCommand(camNum, msg, true, panGoal, tiltGoal);
        }

        /// <summary>
        /// Out-of-range speeds return without sending. Valid speeds are stored permanently in the
        /// shared fields, unlike PanTiltAbs, so they also apply to later Move calls.
        /// </summary>
        public void Move(int camNum, MoveDirection dir, byte panSpeed, byte tiltSpeed)
        {
            if (panSpeed < 1 || panSpeed > 24)
                return;
            if (tiltSpeed < 1 || tiltSpeed > 24)
                return;
            this.panSpeed = panSpeed;
            this.tiltSpeed = tiltSpeed;
            Move(camNum, dir);
        }

        /// <summary>
        /// CamPTDHome is the "no match" result: any direction not listed falls through to it, and
        /// every Move variant then returns without sending.
        /// </summary>
        private AwCommands cameraCommand(MoveDirection dir)
        {
            AwCommands command = AwCommands.CamPTDHome;
            switch (dir)
            {
                case MoveDirection.Stop:
                    command = AwCommands.CamPTDStop;
                    break;
                case MoveDirection.Up:
                    command = AwCommands.CamPTDUp;
                    break;
                case MoveDirection.Down:
                    command = AwCommands.CamPTDDown;
                    break;
                case MoveDirection.Left:
                    command = AwCommands.CamPTDLeft;
                    break;
                case MoveDirection.Right:
                    command = AwCommands.CamPTDRight;
                    break;
                case MoveDirection.UpLeft:
                    command = AwCommands.CamPTDUpLeft;
                    break;
                case MoveDirection.UpRight:
                    command = AwCommands.CamPTDUpRight;
                    break;
                case MoveDirection.DownLeft:
                    command = AwCommands.CamPTDDownLeft;
                    break;
                case MoveDirection.DownRight:
                    command = AwCommands.CamPTDDownRight;
                    break;
            }
            return command;
        }

        /// <summary>
        /// Moves the template's value toward 50 by the fraction coef. Example: a template of 99
        /// with coef 0.75 gives 99 - 49*0.75 = 62.25, formatted "62"; coef 0 leaves the value as it
        /// is and coef 1 gives 50.
        /// </summary>
        private string newSpeed(string speed, float coef)
        {
            float current = float.Parse(speed);
            return (current - ((current - 50) * coef)).ToString("00");
        }
        public void Move(int camNum, MoveDirection dir)
        {
            _cameras[camNum-1].OnAbsMove = false;
            AwCommands moveCommand = cameraCommand(dir);
            if (moveCommand == AwCommands.CamPTDHome)
                return;
            string[] msg = Commands.getMessage(moveCommand);
            // coef is 1 - speed/24, so speed 24 keeps the template value and speed 6 moves it
            // three quarters of the way to 50.
            msg[3] = newSpeed(msg[3], (1 - ((float)panSpeed / 24)));
            msg[4] = newSpeed(msg[4], (1 - ((float)tiltSpeed / 24)));
            OnLog(String.Format("Cam {0} {1} panSpeed {2} tiltSpeed {3}", camNum, moveCommand, panSpeed, tiltSpeed), LogMessageType.Tx);
            SendCommand(camNum, msg, false);
        }

        public void MoveSlowly(int camNum, MoveDirection dir)
        {
            _cameras[camNum-1].OnAbsMove = false;
            AwCommands moveCommand = cameraCommand(dir);
            if (moveCommand == AwCommands.CamPTDHome)
                return;
            string[] msg = Commands.getMessage(moveCommand);
            // Same scaling as Move but with the slow speeds, which start at 3 of 24.
            msg[3] = newSpeed(msg[3], (1 - ((float)panSlowSpeed / 24)));
            msg[4] = newSpeed(msg[4], (1 - ((float)tiltSlowSpeed / 24)));
            OnLog(String.Format("Cam {0} {1} panSpeed {2} tiltSpeed {3}", camNum, moveCommand, panSlowSpeed, tiltSlowSpeed), LogMessageType.Tx);
            SendCommand(camNum, msg, false);
        }

        public void MoveWithSpeed(int camNum, MoveDirection dir, int speed)
        {
            _cameras[camNum-1].OnAbsMove = false;
            AwCommands moveCommand = cameraCommand(dir);
            if (moveCommand == AwCommands.CamPTDHome)
                return;
            string[] msg = Commands.getMessage(moveCommand);
            // With fastest speeds at 24, coef reduces to 1 - speed/10, so speed 10 keeps the
            // template value and speed 5 moves it halfway to 50. Unlike the other variants, this
            // send is not logged.
            msg[3] = newSpeed(msg[3], (2 - ((fastestPanSpeed / 24f) + (speed / 10f))));
            msg[4] = newSpeed(msg[4], (2 - ((fastestTiltSpeed / 24f) + (speed / 10f))));
            SendCommand(camNum, msg, false);
        }
        #endregion

        /// <summary>
        /// The reset is sent without waiting, then power off and power on are each sent with
        /// waiting, in that order.
        /// </summary>
        public void MoveReset(int camNum)
        {
            SendCommandQuiet(camNum, AwCommands.CamPTDReset);
            SendCommand(camNum, Commands.getMessage(AwCommands.CamPowerOff), true);
            SendCommand(camNum, Commands.getMessage(AwCommands.CamPowerOn), true);
        }
        public void MoveStop(int camNum)
        {
            SendCommandQuiet(camNum, AwCommands.CamPTDStop);
        }

        public void TargetTrackingAutoExposure(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, AwCommands.CamATAEOn);
                return;
            }

            SendCommand(camNum, AwCommands.CamATAEOff);
        }

        public void TargetTrackingAutoZoom(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, AwCommands.CamATAutoZoomOn);
                return;
            }

            SendCommand(camNum, AwCommands.CamATAutoZoomOff);
        }

        /// <summary>
        /// Marks the camera as not in an absolute move before recalling the preset.
        /// </summary>
        public void RecallPreset(int camNum, int preset)
        {
            _cameras[camNum - 1].OnAbsMove = false;
            string[] msg = Commands.getMessage(AwCommands.CamPresetRecall);
            // AW presets are two decimal digits, 00 to 99.
            msg[3] = preset.ToString("00");
            SendCommand(camNum, msg, false);
        }

        public void MoveHome(int camNum)
        {
            SendCommandQuiet(camNum, AwCommands.CamPTDHome);
        }

        /// <summary>
        /// Checks for the "OSH:" prefix instead of the "1" failure reply, then parses the text
        /// after the prefix as hex.
        /// </summary>
        public ushort getShutter(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamShutterPosInq);
            if (!msgRes[0].StartsWith("OSH:"))
            {
                return InquiryFailed(camNum, "shutter", (ushort)0);
            }
            return ushort.Parse(msgRes[0].Substring(4), System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// The shutter value is sent as uppercase hex without padding, so 255 goes out as "FF" and
        /// 10 as "A".
        /// </summary>
        public void setShutter(int camNum, int shutter)
        {
            string[] msg = Commands.getMessage(AwCommands.CamShutterDirect);
            msg[3] = shutter.ToString("X");
            SendCommand(camNum, msg, false);
        }

        /// <summary>
        /// Looks up the AwCommands member with the same name as the enum value; Enum.Parse throws
        /// ArgumentException when no such member exists. setGammaMode works the same way.
        /// </summary>
        public void setWBMode(int camNum, CameraWhiteBalance mode)
        {
            SendCommand(camNum, (AwCommands)Enum.Parse(typeof(AwCommands), mode.ToString()));
        }

        public void setGammaMode(int camNum, CameraGamma mode)
        {
            SendCommand(camNum, (AwCommands)Enum.Parse(typeof(AwCommands), mode.ToString()));
        }

        /// <summary>
        /// Requires the "OGA:" prefix, then casts the decimal number after it to CameraGamma; a
        /// missing prefix yields CamGammaSTD3.
        /// </summary>
        public CameraGamma getGammaMode(int camNum)
        {
            string[] msgRes = Inq(camNum, CameraInquiryCodeExtended.CamGammaModeInq);
            if (!msgRes[0].StartsWith("OGA:"))
            {
                return InquiryFailed(camNum, "gamma", CameraGamma.CamGammaSTD3);
            }
            return (CameraGamma)int.Parse(msgRes[0].Substring(4));
        }

        public void setMenuDisplayOFF(int camNum)
        {
            SendCommand(camNum, AwCommands.CamMenuDisplayOFF);
        }

        public void setMenuDisplayON(int camNum)
        {
            SendCommand(camNum, AwCommands.CamMenuDisplayON);
        }

        public void setMenuDisplaySelect(int camNum)
        {
            SendCommand(camNum, AwCommands.CamMenuDisplaySelect);
        }

        /// <summary>
        /// Always returns false and sends no inquiry.
        /// </summary>
        public bool getDataScreen(int camNum)
        {
            return false;
        }

        /// <summary>
        /// Maps the on-screen-display flag onto the menu display on and off commands.
        /// </summary>
        public void setDataScreen(int camNum, bool OSD)
        {
            if (OSD)
                setMenuDisplayON(camNum);
            else
                setMenuDisplayOFF(camNum);
        }

        /// <summary>
        /// Tally commands go through SendCommandQuiet, so they are logged but sent without waiting.
        /// </summary>
        public void SetTallyRed(int camNum)
        {
            SendCommandQuiet(camNum, AwCommands.CamTallyRed);
        }

        public void SetTallyGreen(int camNum)
        {
            SendCommandQuiet(camNum, AwCommands.CamTallyGreen);
        }

        public void SetTallyOff(int camNum)
        {
            SendCommandQuiet(camNum, AwCommands.CamTallyOff);
        }

        /// <summary>
        /// Both brightness inquiries delegate to getBrightness, so they return the cached or
        /// derived 1..50 value cast to ushort.
        /// </summary>
        public ushort getBrightnessInqCM60(int camNum)
        {
            return (ushort)getBrightness(camNum);
        }

        public ushort getBrightnessInqSRG(int camNum)
        {
            return (ushort)getBrightness(camNum);
        }

        // The AW cameras take no relative moves, command cancels, ramp curve, target tracking or
        // motion detection: these send nothing.
        public void PanTiltRel(int camNum, int panVal, int tiltVal, byte panSpeed, byte tiltSpeed) { }
        public void PanTiltRel(int camNum, int panVal, int tiltVal) { }
        public void CancelCommand(int camNum, byte socknumber) { }
        public void CancelAllCommands() { }
        public void SetRampSharp(int camNum) { }
        public void SetAutoTracking(int camNum, bool on) { }
        public void TargetTracking(int camNum, bool enable) { }
        public void DisplayTrackingFrame(int camNum, bool enable) { }
        public void TargetTrackingOffset(int camNum, bool enable) { }
        public void TargetTrackingChease(int camNum, byte mode) { }
        public void TargetStudyMode(int camNum, byte mode) { }
        public void TargetLostInfo(int camNum) { }
        public void MotionDetection(int camNum, bool enable) { }
        public void MotionDetectionFrame(int camNum) { }
        public void MotionDetectionDetect(int camNum) { }
        public void MotionDetectionLostInfo(int camNum) { }
        public void MotionAdjust(int camNum, DetectingCondition dc, byte condition) { }
        public void MotionRefreshMode(int camNum, byte mode) { }
        public void MotionRefreshTime(int camNum, byte time) { }
    }
}
