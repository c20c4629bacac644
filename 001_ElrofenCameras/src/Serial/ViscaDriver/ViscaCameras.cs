/*
 * Builds VISCA command and inquiry packets for one or more numbered cameras and hands them to
 * abstract transport methods that derived classes implement. Per-camera calls take a 1-based
 * camera number, turn a ViscaCommands or CameraInquiryCode template into bytes, patch in speeds or
 * values split into one-nibble-per-byte fields, and send the result. Replies are decoded from byte
 * 2 onward. Each camera's ViscaCamera entry caches exposure mode, focus mode, brightness, zoom,
 * focus and position, and several getters answer from that cache without contacting the camera.
 * The CameraType chosen at construction selects packet layouts, value ranges and command variants,
 * and the shared pan and tilt speed fields feed every later move.
 */
using System;
using System.IO.Ports;

namespace Elrofen.Cameras.Serial.ViscaDriver
{
    public abstract class ViscaCameras : ICameraControl
    {
        /// <summary>
        /// Raised with LogMessageType.Tx for each packet built and Rx for each decoded reply.
        /// </summary>
        public event CameraControl.LogHandler Log;

        protected void OnLog(string message, LogMessageType type)
        {
            // With no subscriber the message is simply dropped, so logging is optional.
            if (Log != null)
                Log(message, type);
        }


        /// <summary>
        /// One entry per camera, indexed by camera number minus one, so camera 1 is _cameras[0];
        /// each entry also caches the last value sent or read, and every per-camera method indexes
        /// it, so it must be filled before they are called.
        /// </summary>
        protected ViscaCamera[] _cameras;
        protected int numCams;
        /// <summary>
        /// Chooses model-specific layouts and ranges throughout; CommunicationMode can change it
        /// later, but that does not redo the constructor's fastestTiltSpeed choice.
        /// </summary>
        protected CameraType _comMode;
        /// <summary>
        /// waitcompletion and broadcast are only stored and exposed through properties here; the
        /// send paths in this class pass their own wait flags.
        /// </summary>
        protected bool waitcompletion = true;
        protected bool broadcast = false;

        /// <summary>
        /// Working speeds for Move and PanTiltAbs; the four-argument Move and the five-argument
        /// PanTiltRel overwrite them for good, while the five-argument PanTiltAbs puts them back
        /// afterwards.
        /// </summary>
        protected byte panSpeed = 0x18;
        protected byte tiltSpeed = 0x14;
        /// <summary>
        /// Used only by MoveSlowly and rescaled by SetSlowCamSpeeds.
        /// </summary>
        protected byte panSlowSpeed = 0x01;
        protected byte tiltSlowSpeed = 0x01;
        /// <summary>
        /// Used by PanTiltAbsChangeSpeed and rescaled by SetChangeCamSpeeds.
        /// </summary>
        protected byte panChangePosSpeed = 0x10;
        protected byte tiltChangePosSpeed = 0x08;
        protected byte zoomSpeed = 0x04;
        /// <summary>
        /// Ceilings for the 0-10 speed scaling in the Set*CamSpeeds methods and MoveWithSpeed; the
        /// constructor raises the tilt ceiling for some models.
        /// </summary>
        protected byte fastestPanSpeed = 0x18;
        protected byte fastestTiltSpeed = 0x14;


        protected object _lock = new object();

        public abstract void CloseCameras();
        public abstract int InitCameras();
        /// <summary>
        /// Callers read the reply payload from index 2, so a reply must be long enough for the
        /// field each caller reads, up to index 11 for SRG360 positions.
        /// </summary>
        protected abstract byte[] Inquiry(int camNum, byte[] msg);
        /// <summary>
        /// wait asks for completion, allowedRetries and longTimeout tune the send; the position and
        /// zoom variants below also receive the pan/tilt goals in two's-complement form or the zoom
        /// level.
        /// </summary>
        protected abstract bool SendCommand(int camNum, byte[] msg, bool wait, int allowedRetries = 0, bool longTimeout = false);
        protected abstract bool SendChangePositionCommand(int camNum, byte[] msg, bool wait, int panVal, int tiltVal);
        protected abstract bool SendChangeZoomCommand(int camNum, byte[] msg, bool wait, ushort level);

        /// <summary>
        /// D70 gets a tilt ceiling of 0x17 and CR_N300/CR_N500 get 0x18, all others keep 0x14; the
        /// working tiltSpeed default stays 0x14 for every model.
        /// </summary>
        public ViscaCameras(CameraType comMode)
        {
            _comMode = comMode;
            if (comMode == CameraType.D70)
                fastestTiltSpeed = 0x17;
            if (comMode == CameraType.CR_N300 || comMode == CameraType.CR_N500)
                fastestTiltSpeed = 0x18;
        }

        #region Methods
        /// <summary>
        /// Setting this switches packet layouts for later calls only and leaves fastestTiltSpeed as
        /// the constructor set it.
        /// </summary>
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

        public int NumberofCams
        {
            get
            {
                return numCams;
            }
        }

        // Control Reference
        public virtual void setPower(int CamNum, bool power, bool wait)
        {
            // The power flag is cached before the packet goes out, and SendCommand's result is not
            // checked, so the cache holds the requested state.
            _cameras[CamNum - 1].Power = power;
            if (power)
            {
                SendCommand(CamNum, ViscaCommands.CamPowerOn.ToByteArray(), wait);
            }
            else
            {
                // For these models the tally lamp is turned off, without waiting, before the
                // power-off packet.
                if (_comMode == CameraType.CM70 || _comMode == CameraType.CM93 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20)
                { SetTallyOff(CamNum);}
                SendCommand(CamNum, ViscaCommands.CamPowerOff.ToByteArray(), wait);
            }
        }
        /// <summary>
        /// value is a 0-10 fraction of the fastest speeds with integer division: value 5 gives pan
        /// 24*5/10 = 12 and, with the 0x14 tilt ceiling, tilt 20*5/10 = 10. A result of 0 is later
        /// raised to 1 by PanTiltAbs.
        /// </summary>
        public void SetChangeCamSpeeds(int value)
        {
            panChangePosSpeed = (byte)(fastestPanSpeed * value / 10);
            tiltChangePosSpeed = (byte)(fastestTiltSpeed * value / 10);
        }
        /// <summary>
        /// Same truncating scale for the speeds Move and PanTiltAbs use; value 10 gives exactly the
        /// fastest speeds.
        /// </summary>
        public void SetFastCamSpeeds(int value)
        {
            panSpeed = (byte)(fastestPanSpeed * value / 10);
            tiltSpeed = (byte)(fastestTiltSpeed * value / 10);
        }
        /// <summary>
        /// Same scale for MoveSlowly; with the default ceilings value 1 gives 2 on both axes.
        /// </summary>
        public void SetSlowCamSpeeds(int value)
        {
            panSlowSpeed = (byte)(fastestPanSpeed * value / 10);
            tiltSlowSpeed = (byte)(fastestTiltSpeed * value / 10);
        }
        public void setAllExposureMode(AEMode mode)
        {
            // Camera numbers are 1-based, hence i + 1; cameras are set one after another, each
            // send waiting and retrying as setExposureMode does.
            for (int i = 0; i < numCams; i++)
            {
                setExposureMode(i + 1, mode);
            }
        }
        public void setAllAutoFocusMode()
        {
            for (int i = 0; i < numCams; i++)
            {
                setFocusMode(i + 1, FocusMode.Auto);
            }
        }

        public object Cam(int num)
        {
            // num is 1-based and not range-checked, so 0 or a number past the array length throws
            // IndexOutOfRangeException.
            return _cameras[num - 1];
        }

        public bool WaitForCompletion
        {
            get { return waitcompletion; }
            set { waitcompletion = value; }
        }

        public byte ZoomSpeed
        {
            get { return zoomSpeed; }
            set { zoomSpeed = value; }
        }

        public bool BroadCast
        {
            get { return broadcast; }
            set { broadcast = value; }
        }

        public byte PanSpeed
        {
            get { return panSpeed; }
            set { panSpeed = value; }
        }


        public byte TiltSpeed
        {
            get { return tiltSpeed; }
            set { tiltSpeed = value; }
        }
        public bool getPower(int CamNum)
        {
            // Byte 2 of the reply holds the power state; only 0x02 counts as on, any other value
            // reports off.
            if (Inquiry(CamNum, CameraInquiryCode.CamPowerInq)[2] == 0x02)
            {
                OnLog("Camera #" + CamNum.ToString() + " Power is true.", LogMessageType.Rx);
                return true;
            }
            OnLog("Camera #" + CamNum.ToString() + " Power is false.", LogMessageType.Rx);
            return false;
        }
        public AEMode getExposureMode(int CamNum)
        {

            // AEMode.None marks the cache as unknown, so the camera is queried only while the
            // cache is None; otherwise the cached mode is returned with no traffic.
            if (_cameras[CamNum - 1].ExposureMode == AEMode.None)
            {
                byte[] inq = Inquiry(CamNum, CameraInquiryCode.CamAEModeInq);

                // Byte 2 is cast straight to AEMode, so the enum values must match the reply
                // codes.
                _cameras[CamNum - 1].ExposureMode = (AEMode)inq[2];
                if (_comMode == CameraType.SRG || _comMode == CameraType.SRG360 || _comMode == CameraType.CM93 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20)
                {
                    // For these models a Bright reply is stored as Manual, so that setBrightness,
                    // which acts only when the cache says Manual, will accept levels afterwards.
                    if (_cameras[CamNum - 1].ExposureMode == AEMode.Bright)
                    {
                        _cameras[CamNum - 1].ExposureMode = AEMode.Manual;
                    }
                }

                OnLog("Camera #" + CamNum.ToString() + " ExposureMode is " + _cameras[CamNum - 1].ExposureMode.ToString(), LogMessageType.Rx);

                return _cameras[CamNum - 1].ExposureMode;
            }
            else
            {
                return _cameras[CamNum - 1].ExposureMode;
            }
        }
        public int getBrightness(int camNum)
        {
            if (_cameras[camNum - 1].Brightness == 0) // Can't read camera directly
            {
                // A cached brightness of 0 means nothing has been set, so the camera is asked; the
                // value read here is returned but not written to the cache.
                if (_comMode == CameraType.CM60 || _comMode == CameraType.CM70 || _comMode == CameraType.CM93)
                {
                    return getBrightnessInqCM60(camNum);
                }
                else if (_comMode == CameraType.SRG || _comMode == CameraType.SRG360 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20)
                {
                    return getBrightnessInqSRG(camNum);
                }
                else
                {
                    // Other models have no single brightness reading, so the level is rebuilt as
                    // iris + gain, mirroring setBrightness: level 20 on the default table is sent
                    // as iris 17 and gain 3, summing back to 20.
                    ushort iris = getIris(camNum);
                    ushort gain = getGain(camNum);
                    return iris + gain;
                }
            }
            else
                return _cameras[camNum - 1].Brightness;
        }

        /// <summary>
        /// Acts only when the cached exposure mode is Manual. The level is clamped to a model range
        /// and cached, then CM and SRG-family models get it as one brightness value while every
        /// other model gets it split into an iris position and a gain value, sent as two packets.
        /// </summary>
        public void setBrightness(int camNum, ushort level)
        {
            if (_cameras[camNum - 1].ExposureMode == AEMode.Manual)
            {
                ushort iris, gain;
                // The defaults gainmax 1 and iris 0 are left untouched by the CM and SRG branches,
                // which return before iris and gain are used.
                ushort gainmax = 1; iris = 0;
                //Store Value
                switch (_comMode)
                {
                    case CameraType.BRCX1000:
                    case CameraType.CR_N500:
                    case CameraType.CR_N300:
                        // Range 1-33: up to level 22 only the iris moves, never below 6; above
                        // that iris stays 21 and gain = level - 21. Level 3 gives iris 6, gain 1;
                        // level 30 gives iris 21, gain 9.
                        if (level > 33)
                            level = 33;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;

                        if (level <= 22)
                        {
                            gainmax = 1;
                            if (level <= 5)
                            {
                                iris = 6;
                            }
                            else
                            {
                                iris = (ushort)(level - 1);
                            }
                        }
                        else
                        {
                            iris = 21;
                            gainmax = (ushort)(level - 21);
                        }
                        break;
                    case CameraType.BRCH900:
                        // Range 1-50: iris = level - 1 up to level 26 (iris 25), then iris stays
                        // 25 and gain = level - 25, so level 40 gives gain 15.
                        if (level > 50)
                            level = 50;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;
                        if (level <= 26)
                        {
                            gainmax = 1;
                            iris = (ushort)(level - 1);
                        }
                        else
                        {
                            iris = 25;
                            gainmax = (ushort)(level - 25);
                        }
                        break;
                    case CameraType.H100:
                        // Range 1-32 with the split at 18: level 18 gives iris 17, gain 1; level
                        // 20 gives iris 17, gain 3.
                        if (level > 32)
                            level = 32;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;
                        if (level <= 18)
                        {
                            gainmax = 1;
                            iris = (ushort)(level - 1);
                        }
                        else
                        {
                            iris = 17;
                            gainmax = (ushort)(level - 17);
                        }
                        break;
                    case CameraType.CM60:
                    case CameraType.CM70:
                        // CM60/CM70 accept up to 14; only the level is cached, because it is sent
                        // whole further down.
                        if (level > 14)
                            level = 14;
                        if (level < 0)
                            level = 0;

                        _cameras[camNum - 1].Brightness = level;
                        break;
                    case CameraType.CM93:
                        // CM93 accepts up to 23 and is otherwise handled like CM60/CM70.
                        if (level > 23)
                            level = 23;
                        if (level < 0)
                            level = 0;

                        _cameras[camNum - 1].Brightness = level;
                        break;
                    case CameraType.SRG:
                    case CameraType.SRG360:
                    case CameraType.SABER_X:
                    case CameraType.SABER_IP20:
                        // SRG-family models accept 1-31 and send the level directly in the SRG
                        // brightness packet.
                        if (level > 31)
                            level = 31;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;
                        break;
                    case CameraType.VC_A50P:
                    case CameraType.VC_A70P:
                        // Range 1-24 with iris reaching 14 at level 15; level 20 gives iris 14,
                        // gain 6.
                        if (level > 24)
                            level = 24;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;
                        if (level <= 15)
                        {
                            gainmax = 1;
                            iris = (ushort)(level - 1);
                        }
                        else
                        {
                            iris = 14;
                            gainmax = (ushort)(level - 14);
                        }
                        break;
                    case CameraType.VC_TR40:
                        // Range 1-27 with iris reaching 12 at level 13; level 20 gives iris 12,
                        // gain 8.
                        if (level > 27)
                            level = 27;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;
                        if (level <= 13)
                        {
                            gainmax = 1;
                            iris = (ushort)(level - 1);
                        }
                        else
                        {
                            iris = 12;
                            gainmax = (ushort)(level - 12);
                        }
                        break;
                    case CameraType.SRGX400:
                        // Range 1-38 with iris reaching 25 at level 26; level 38 gives iris 25,
                        // gain 13.
                        if (level > 38)
                            level = 38;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;
                        if (level <= 26)
                        {
                            gainmax = 1;
                            iris = (ushort)(level - 1);
                        }
                        else
                        {
                            iris = 25;
                            gainmax = (ushort)(level - 25);
                        }
                        break;
                    default:
                        // Any other model: range 1-24, iris = level - 1 up to level 18, then iris
                        // 17 and gain = level - 17, so level 24 gives gain 7.
                        if (level > 24)
                            level = 24;
                        if (level < 1)
                            level = 1;

                        _cameras[camNum - 1].Brightness = level;

                        if (level <= 18)
                        {
                            gainmax = 1;
                            iris = (ushort)(level - 1);
                        }
                        else
                        {
                            iris = 17;
                            gainmax = (ushort)(level - 17);
                        }
                        break;
                }

                // Output
                if (_comMode == CameraType.CM60 || _comMode == CameraType.CM70 || _comMode == CameraType.CM93)
                {
                    byte[] buf = ViscaCommands.CamBrightness.ToByteArray();
                    byte[] data = new byte[1];
                    // A single byte goes to offset 7: the first byte BitConverter returns, which
                    // is the low byte on little-endian hardware; levels here are clamped to at
                    // most 23, so they fit.
                    data[0] = BitConverter.GetBytes(level)[0];
                    buf = concatData(buf, data, 7);
                    OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamBrightness.ToString() + " to " + level.ToString(), LogMessageType.Tx);
                    SendCommand(camNum, buf, true);
                    // Returning here keeps the iris and gain packets for the remaining models
                    // only.
                    return;
                }
                else if (_comMode == CameraType.SRG || _comMode == CameraType.SRG360 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20)
                {
                    byte[] buf = ViscaCommands.CamBrightnessSRG.ToByteArray();
                    byte[] data = new byte[4];
                    // The level is split into four nibbles at offsets 4-7; level 31 (0x1F) becomes
                    // 0, 0, 1, 15.
                    data = convertHex2Byte(level);
                    buf = concatData(buf, data, 4);
                    OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamBrightnessSRG.ToString() + " to " + level.ToString(), LogMessageType.Tx);
                    SendCommand(camNum, buf, true);
                    return;

                }


                //Set Iris
                byte[] irisbuf = ViscaCommands.CamIrisDirect.ToByteArray();
                byte[] irisData = new byte[4];
                irisData = convertHex2Byte(iris);
                // Iris is sent before gain, each waiting for completion, both as four nibbles at
                // offset 4; iris 17 (0x11) becomes 0, 0, 1, 1.
                irisbuf = concatData(irisbuf, irisData, 4);
                OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamIrisDirect.ToString() + " to " + iris.ToString(), LogMessageType.Tx);
                SendCommand(camNum, irisbuf, true);

                // Set Gain
                byte[] gainbuf = ViscaCommands.CamGainDirect.ToByteArray();
                byte[] gainData = new byte[4];
                gainData = convertHex2Byte(gainmax);
                gainbuf = concatData(gainbuf, gainData, 4);
                OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamGainDirect.ToString() + " to " + gainmax.ToString(), LogMessageType.Tx);
                SendCommand(camNum, gainbuf, true);

            }
        }

        /// <summary>
        /// AEMode.None is ignored. The mode byte overwrites offset 4 of the full-auto template, so
        /// every mode uses one packet shape; the send gets two retries and the cache is updated
        /// whatever SendCommand returns.
        /// </summary>
        public void setExposureMode(int camNum, AEMode mode)
        {
            if (mode != AEMode.None)
            {
                if (_comMode == CameraType.CM60 || _comMode == CameraType.CM70 || _comMode == CameraType.CM93) // Sets manual Exposure on CM70..!
                {
                    // setBrightness sends only when the cached mode is already Manual, so this
                    // preset of 7 reaches the camera only in that case.
                    setBrightness(camNum, 7);// Must be called before switching to Manual to stop the camera jumping when brightness is initially set
                }
                // Only CM60 skips a resend when the cached mode already matches, and the check
                // runs after the setBrightness call above.
                if (_comMode == CameraType.CM60 && _cameras[camNum - 1].ExposureMode == mode)
                {
                    return;
                }

                byte[] buf = ViscaCommands.CamAEFullAuto.ToByteArray();
                buf[4] = (byte)mode;
                OnLog("Camera #" + camNum.ToString() + " set exposure mode to " + mode.ToString(), LogMessageType.Tx);
                SendCommand(camNum, buf, true, 2);
                _cameras[camNum - 1].ExposureMode = mode;

            }
        }

        /// <summary>
        /// Marks the cache Manual, sends the manual command, then returns the brightness. The
        /// ViscaCommands overload of SendCommand is used, whose third argument is longTimeout, not
        /// wait, and which always waits for completion.
        /// </summary>
        public int setManualmode(int camNum)
        {
            _cameras[camNum - 1].ExposureMode = AEMode.Manual;
            if (_comMode == CameraType.SRG || _comMode == CameraType.SRG360 || _comMode == CameraType.CM93 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20)
            {
                SendCommand(camNum, ViscaCommands.CamAEManual, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamAEIris, false);
            }
            // For CM and SRG-family models getBrightness returns the cache if it is non-zero and
            // queries only otherwise; other models are always read as iris + gain, and that sum
            // replaces the cache.
            if (_comMode == CameraType.CM60 || _comMode == CameraType.CM70 || _comMode == CameraType.SRG || _comMode == CameraType.SRG360 || _comMode == CameraType.CM93 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20)
            {
                ushort brightness = (ushort)getBrightness(camNum);
                _cameras[camNum - 1].Brightness = brightness;
                return brightness;
            }
            else
            {

                ushort iris = getIris(camNum);
                ushort gain = getGain(camNum);
                ushort brightness = (ushort)(iris + gain);
                _cameras[camNum - 1].Brightness = brightness;
                return brightness;
            }
        }

        public FocusMode getFocusMode(int CamNum)
        {
            // Same cache-on-None scheme as getExposureMode; byte 2 of the reply is cast to
            // FocusMode.
            if (_cameras[CamNum - 1].FocusMode == FocusMode.None)
            {
                byte[] inq = Inquiry(CamNum, CameraInquiryCode.CamFocusModeInq);

                _cameras[CamNum - 1].FocusMode = (FocusMode)inq[2];
                OnLog("Camera #" + CamNum.ToString() + " FocusMode: " + _cameras[CamNum - 1].FocusMode.ToString(), LogMessageType.Rx);
            }


            return _cameras[CamNum - 1].FocusMode;
        }

        public void setFocusMode(int camNum, FocusMode mode)
        {
            // For these models a request matching the cached mode is dropped; other models always
            // resend.
            if (_comMode == CameraType.SRG || _comMode == CameraType.SRG360 || _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20 || _comMode == CameraType.CM60)
            {
                if (_cameras[camNum - 1].FocusMode == mode)
                {
                    return;    // CM60 Neds T\his Check or the camera goes manual even it already Auto...!
                }
            }
            // The cache changes before sending, and a mode other than Auto or Manual updates only
            // the cache and sends nothing.
            _cameras[camNum - 1].FocusMode = mode;

            switch (mode)
            {
                case FocusMode.Auto:
                    SendCommand(camNum, ViscaCommands.CamFocusAutoOn, false);
                    break;
                case FocusMode.Manual:
                    SendCommand(camNum, ViscaCommands.CamFocusManualOn, false);
                    break;
            }
        }
        public ushort getFocus(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamFocusPosInq);
            // The position is four nibbles from byte 2, so 0x01 0x02 0x03 0x04 decodes to 0x1234;
            // it is cached in Focus.
            _cameras[camNum - 1].Focus = convertByte2Hex(inq, 2);

            OnLog("Camera #" + camNum.ToString() + " Focus position: " + _cameras[camNum - 1].Focus.ToString(), LogMessageType.Rx);

            return _cameras[camNum - 1].Focus;
        }

        public virtual void setFocus(int camNum, ushort level)
        {
            // Level is clamped into FocusMin..FocusMax, cached, and then sent as four nibbles at
            // offset 4 with wait.
            if (level > _cameras[camNum - 1].FocusMax)
                level = (ushort)_cameras[camNum - 1].FocusMax;
            if (level < _cameras[camNum - 1].FocusMin)
                level = (ushort)_cameras[camNum - 1].FocusMin;

            _cameras[camNum - 1].Focus = level;

            byte[] buf = ViscaCommands.CamFocusDirect.ToByteArray();
            byte[] data = new byte[4];
            data = convertHex2Byte(level);
            buf = concatData(buf, data, 4);
            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamFocusDirect.ToString() + " " + level.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }
        public void FocusStop(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamFocusStop, false);
        }
        public void FocusNear(int camNum)
        {
            // H100, BRCX1000 and the CR_N models use the variable-speed command; only the last
            // three overwrite byte 4 with FocusSpeedNear, so H100 sends the template's own speed
            // byte.
            ViscaCommands cmd = _comMode == CameraType.H100 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300 ? ViscaCommands.CamFocusVariableNear : ViscaCommands.CamFocusNear;
            byte[] buf = cmd.ToByteArray();

            if (_comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300)
                buf[4] = _cameras[camNum - 1].FocusSpeedNear;

            OnLog("Camera #" + camNum.ToString() + " set " + cmd.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }
        public void FocusFar(int camNum)
        {
            // Mirrors FocusNear, using FocusSpeedFar.
            ViscaCommands cmd = _comMode == CameraType.H100 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300 ? ViscaCommands.CamFocusVariableFar : ViscaCommands.CamFocusFar;
            byte[] buf = cmd.ToByteArray();

            if (_comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300)
                buf[4] = _cameras[camNum - 1].FocusSpeedFar;

            OnLog("Camera #" + camNum.ToString() + " set " + cmd.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }
        public bool getDataScreen(int camNum)
        {
            // Only 0x02 in byte 2 counts as on.
            if (Inquiry(camNum, CameraInquiryCode.CamDataScreenInq)[2] == 0x02)
            {
                OnLog("Camera #" + camNum.ToString() + " DataScree is true.", LogMessageType.Rx);
                return true;
            }

            OnLog("Camera #" + camNum.ToString() + " DataScree is false.", LogMessageType.Rx);
            return false;
        }
        public void setDataScreen(int camNum, bool OSD)
        {
            if (OSD == true)
            {
                SendCommand(camNum, ViscaCommands.CamDatascreenOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamDatascreenOff, false);
            }
        }

        public ushort getZoom(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamZoomPosInq);
            // Decoded from four nibbles at byte 2 and cached in Zoom.
            _cameras[camNum - 1].Zoom = convertByte2Hex(inq, 2);
            OnLog("Camera #" + camNum.ToString() + " Zoom " + _cameras[camNum - 1].Zoom.ToString(), LogMessageType.Rx);
            return _cameras[camNum - 1].Zoom;
        }

        public ushort getGain(int camNum)
        {
            // Gain and iris readings are decoded from four nibbles at byte 2 on every call and
            // never cached.
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamGainPosInq);
            ushort gain = convertByte2Hex(inq, 2);
            OnLog("Camera #" + camNum.ToString() + " Gain " + gain.ToString(), LogMessageType.Rx);
            return gain;
        }

        public ushort getIris(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamIrisPosInq);
            ushort iris = convertByte2Hex(inq, 2);
            OnLog("Camera #" + camNum.ToString() + " Iris " + iris.ToString(), LogMessageType.Rx);
            return iris;
        }

        public ushort getBrightnessInqCM60(int camNum)
        {
            // Returns the decoded value without logging or caching; the SRG variant below differs
            // only in the inquiry code.
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamBrightnessInq);
            return convertByte2Hex(inq, 2);
        }
        public ushort getBrightnessInqSRG(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamBrightPosInq);
            return convertByte2Hex(inq, 2);
        }

        public ushort getRampCurveInqCanon(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamRampCurveInq);
            // Returns byte 2 as it arrives, with no nibble decoding.
            return inq[2];
        }

        public ushort getShutter(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamShutterPosInq);
            ushort shutter = convertByte2Hex(inq, 2);

            OnLog("Camera #" + camNum.ToString() + " Shutter " + shutter.ToString(), LogMessageType.Rx);
            return shutter;

        }

        public void setShutter(int camNum, int shutter)
        {
            byte[] buf = ViscaCommands.CamShutterDirect.ToByteArray();
            byte[] data = new byte[4];
            // shutter is cast to ushort and only its low 16 bits are encoded, as four nibbles at
            // offset 4.
            data = convertHex2Byte((ushort)shutter);
            buf = concatData(buf, data, 4);
            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamShutterDirect.ToString() + " " + shutter.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }
        /// <summary>
        /// Returns {pan, tilt} and caches them in Xpos/Ypos. Replies are unsigned two's-complement
        /// fields, so any value above CameraMaxX or CameraMaxY is taken as negative and shifted
        /// down by the field's range.
        /// </summary>
        public int[] getPosition(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamPanTiltPosInq);
            int[] pos = new int[2];
            switch (_comMode)
            {
                case CameraType.BRCH900:
                case CameraType.BRCX1000:
                case CameraType.CR_N500:
                case CameraType.CR_N300:
                    // Pan is five nibbles at 2-6 (20 bits) and tilt four nibbles at 7-10 (16
                    // bits); a pan reply of 0xFFF9C (1048476) exceeds the limit and becomes
                    // 1048476 - 1048576 = -100.
                    pos[0] = convertByte2Hex32i(inq, 2);
                    pos[1] = convertByte2Hex(inq, 7);
                    if (pos[0] > _cameras[camNum - 1].CameraMaxX)
                        pos[0] = -1048576 + pos[0];
                    if (pos[1] > _cameras[camNum - 1].CameraMaxY)
                        pos[1] = -65536 + pos[1];
                    break;
                case CameraType.SRG360:
                    // Both axes are 20-bit, five-nibble fields, at 2-6 and 7-11.
                    pos[0] = convertByte2Hex32i(inq, 2);
                    pos[1] = convertByte2Hex32i(inq, 7);
                    if (pos[0] > _cameras[camNum - 1].CameraMaxX) // Compensate for electronic rotation
                        pos[0] = -1048576 + pos[0];
                    if (pos[1] > _cameras[camNum - 1].CameraMaxY)
                        pos[1] = -1048576 + pos[1];
                    break;

                default:
                    // Default layout of four nibbles each, pan at 2-5 and tilt at 6-9; a reply of
                    // 0xFF9C (65436) becomes 65436 - 65536 = -100.
                    pos[0] = convertByte2Hex(inq, 2);
                    pos[1] = convertByte2Hex(inq, 6);
                    if (pos[0] > _cameras[camNum - 1].CameraMaxX)
                        pos[0] = -65536 + pos[0];
                    if (pos[1] > _cameras[camNum - 1].CameraMaxY)
                        pos[1] = -65536 + pos[1];
                    break;
            }
            _cameras[camNum - 1].Xpos = pos[0];
            _cameras[camNum - 1].Ypos = pos[1];
            OnLog("Camera #" + camNum.ToString() + " pan/tilt position: " + pos[0].ToString() + "/" + pos[1].ToString(), LogMessageType.Rx);

            return pos;
        }

        public virtual void setZoom(int camNum, ushort level)
        {
            // Only ZoomMax is enforced; the level is cached before sending and passed both encoded
            // at offset 4 and raw to SendChangeZoomCommand.
            if (level > _cameras[camNum - 1].ZoomMax)
                level = (ushort)_cameras[camNum - 1].ZoomMax;

            _cameras[camNum - 1].Zoom = level;

            byte[] buf = ViscaCommands.CamZoomDirect.ToByteArray();
            byte[] data = new byte[4];
            data = convertHex2Byte(level);
            buf = concatData(buf, data, 4);
            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamZoomDirect.ToString() + " " + level.ToString(), LogMessageType.Tx);
            SendChangeZoomCommand(camNum, buf, true, level);
        }

        public void setShutterMax(int camNum)
        {
            byte[] buf = ViscaCommands.CamShutterDirect.ToByteArray();
            byte[] data = new byte[4];
            data = convertHex2Byte(27);  // Max shut is 27
            // 27 (0x1B) is sent as nibbles 0, 0, 1, 11 at offsets 4-7.
            buf = concatData(buf, data, 4);
            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamShutterDirect.ToString() + " " + 27.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }

        public void setShutterMin(int camNum)
        {
            byte[] buf = ViscaCommands.CamShutterDirect.ToByteArray();
            byte[] data = new byte[4];
            data = convertHex2Byte(0);  // Min shut is 0
            buf = concatData(buf, data, 4);
            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamShutterDirect.ToString() + " " + 0.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }

        public void setWBMode(int camNum, CameraWhiteBalance mode)
        {

            // The auto template doubles as the default, so a white balance value not listed below
            // is sent as auto.
            byte[] buf = ViscaCommands.CamWBAuto.ToByteArray();
            switch (mode)
            {
                case CameraWhiteBalance.CamWBAuto:
                    buf = ViscaCommands.CamWBAuto.ToByteArray();
                    break;
                case CameraWhiteBalance.CamWBIndoor:
                    buf = ViscaCommands.CamWBIndoor.ToByteArray();
                    break;
                case CameraWhiteBalance.CamWBOnePushM:
                    buf = ViscaCommands.CamWBOnePushM.ToByteArray();
                    break;
                case CameraWhiteBalance.CamWBOnePushT:
                    buf = ViscaCommands.CamWBOnePushT.ToByteArray();
                    break;
                case CameraWhiteBalance.CamWBOutdoor:
                    buf = ViscaCommands.CamWBOutdoor.ToByteArray();
                    break;
            }
            OnLog("Camera #" + camNum.ToString() + " " + mode.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }

        public void setGammaMode(int camNum, CameraGamma mode)
        {
            // CINEMA1 doubles as the fallback for any gamma value not listed.
            byte[] buf = ViscaCommands.CamGammaCINEMA1.ToByteArray();
            switch (mode)
            {
                case CameraGamma.CamGammaCINEMA1:
                    buf = ViscaCommands.CamGammaCINEMA1.ToByteArray();
                    break;
                case CameraGamma.CamGammaCINEMA2:
                    buf = ViscaCommands.CamGammaCINEMA2.ToByteArray();
                    break;
                case CameraGamma.CamGammaCINEMA3:
                    buf = ViscaCommands.CamGammaCINEMA3.ToByteArray();
                    break;
                case CameraGamma.CamGammaCINEMA4:
                    buf = ViscaCommands.CamGammaCINEMA4.ToByteArray();
                    break;
                case CameraGamma.CamGammaSTD1:
                    buf = ViscaCommands.CamGammaSTD1.ToByteArray();
                    break;
                case CameraGamma.CamGammaSTD2:
                    buf = ViscaCommands.CamGammaSTD2.ToByteArray();
                    break;
                case CameraGamma.CamGammaSTD3:
                    buf = ViscaCommands.CamGammaSTD3.ToByteArray();
                    break;
                case CameraGamma.CamGammaSTD4:
                    buf = ViscaCommands.CamGammaSTD4.ToByteArray();
                    break;
            }
            OnLog("Camera #" + camNum.ToString() + " " + mode.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }

        public void setMenuDisplayOFF(int camNum)
        {
            ViscaCommands cmd = ViscaCommands.CamMenuDisplayOFF;
            byte[] buf = cmd.ToByteArray();

            OnLog("Camera #" + camNum.ToString() + " set " + cmd.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }
        public void setMenuDisplayON(int camNum)
        {
            ViscaCommands cmd = ViscaCommands.CamMenuDisplayON;
            byte[] buf = cmd.ToByteArray();

            OnLog("Camera #" + camNum.ToString() + " set " + cmd.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }
        public void setMenuDisplaySelect(int camNum)
        {
            ViscaCommands cmd = ViscaCommands.CamMenuDisplaySelect;
            byte[] buf = cmd.ToByteArray();

            OnLog("Camera #" + camNum.ToString() + " set " + cmd.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }

        public CameraGamma getGammaMode(int camNum)
        {
            byte[] inq = Inquiry(camNum, CameraInquiryCode.CamGammaModeInq);

            // Reply codes map to gamma modes out of numeric order; 0x00 means STD3, which is also
            // returned, without logging, for any unlisted code.
            if (inq[2] == 0x01) { OnLog("Camera #" + camNum.ToString() + " GammaMode is CINEMA 1.", LogMessageType.Rx); return CameraGamma.CamGammaCINEMA1; }
            if (inq[2] == 0x05) { OnLog("Camera #" + camNum.ToString() + " GammaMode is CINEMA 2.", LogMessageType.Rx); return CameraGamma.CamGammaCINEMA2; }
            if (inq[2] == 0x06) { OnLog("Camera #" + camNum.ToString() + " GammaMode is CINEMA 3.", LogMessageType.Rx); return CameraGamma.CamGammaCINEMA3; }
            if (inq[2] == 0x07) { OnLog("Camera #" + camNum.ToString() + " GammaMode is CINEMA 4.", LogMessageType.Rx); return CameraGamma.CamGammaCINEMA4; }

            if (inq[2] == 0x02) { OnLog("Camera #" + camNum.ToString() + " GammaMode is STD 1.", LogMessageType.Rx); return CameraGamma.CamGammaSTD1; }
            if (inq[2] == 0x03) { OnLog("Camera #" + camNum.ToString() + " GammaMode is STD 2.", LogMessageType.Rx); return CameraGamma.CamGammaSTD2; }
            if (inq[2] == 0x00) { OnLog("Camera #" + camNum.ToString() + " GammaMode is STD 3.", LogMessageType.Rx); return CameraGamma.CamGammaSTD3; }
            if (inq[2] == 0x04) { OnLog("Camera #" + camNum.ToString() + " GammaMode is STD 4.", LogMessageType.Rx); return CameraGamma.CamGammaSTD4; }
            return CameraGamma.CamGammaSTD3; 
        }

        public void CancelCommand(int camNum, byte socknumber)
        {
            // Other socket numbers are dropped silently. The socket is added to byte 1 of the
            // cancel template, so socket 1 sends byte 1 plus one.
            if (socknumber == 0x00 || socknumber == 0x01)  //accept only socket 1 or 2
            {
                byte[] buf = ViscaCommands.CamCommandCancel.ToByteArray();
                buf[1] += socknumber;
                OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamCommandCancel.ToString() + " to socket number " + socknumber.ToString(), LogMessageType.Tx);
                SendCommand(camNum, buf, true);
            }

        }

        public void CancelAllCommands()
        {
            // Outer loop over socket numbers, inner loop over 1-based cameras; each accepted
            // cancel waits for completion before the next one is sent.
            for (int socketnumber = 0; socketnumber < 3; socketnumber++)
            {
                for (int camNum = 1; camNum < numCams + 1; camNum++)
                {
                    CancelCommand(camNum, (byte)socketnumber);
                }
            }
        }

        #endregion

        #region Commands

        public void ZoomStop(int camNum)
        {

            // ZoomStop and MoveStop go through SendCommandInternal, which sends without waiting
            // for completion.
            SendCommandInternal(camNum, ViscaCommands.CamZoomStop);
        }

        public void ZoomTele(int camNum)
        {
            // An out-of-range zoomSpeed is reset to 7 in the field, and on CM70 a speed of 1 is
            // raised to 2 and stored, so both changes last for later calls. Byte 4 becomes 0x20 +
            // speed, so speed 4 gives 0x24.
            if (zoomSpeed < 0 || zoomSpeed > 7)
                zoomSpeed = 7;

            if (_comMode == CameraType.CM70 && zoomSpeed == 1)
                zoomSpeed = 2;

            byte[] buf = ViscaCommands.CamZoomTeleV.ToByteArray();
            buf[4] = (byte)(0x20 + zoomSpeed);

            OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamZoomTeleV.ToString() + " to " + zoomSpeed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }

        public void BrightnessUp(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamBrightUp, false);
        }

        public void BrightnessDown(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamBrightDown, false);
        }

        public void BrightnessReset(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamBrightReset, false);
        }


        /// <summary>
        /// Unlike the overload above, a speed over 7 makes this return without sending, and
        /// zoomSpeed is untouched; the CM70 change applies only to this call.
        /// </summary>
        public void ZoomTele(int camNum, byte speed)
        {
            if (speed < 0 || speed > 7)
                return;

            if (_comMode == CameraType.CM70 && speed == 1)
                speed = 2;

            byte[] buf = ViscaCommands.CamZoomTeleV.ToByteArray();
            buf[4] = (byte)(0x20 + speed);

            OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamZoomTeleV.ToString() + " to " + speed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }

        public void ZoomWide(int camNum)
        {
            if (zoomSpeed < 0 || zoomSpeed > 7)
                zoomSpeed = 7;

            if (_comMode == CameraType.CM70 && zoomSpeed == 1)
                zoomSpeed = 2;

            byte[] buf = ViscaCommands.CamZoomWideV.ToByteArray();
            // Wide puts 0x30 + speed in byte 4, so speed 4 gives 0x34.
            buf[4] = (byte)(0x30 + zoomSpeed);

            OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamZoomWideV.ToString() + " to " + zoomSpeed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }

        public void ZoomWide(int camNum, byte speed)
        {
            if (speed < 0 || speed > 7)
                return;

            if (_comMode == CameraType.CM70 && speed == 1)
                speed = 2;


            byte[] buf = ViscaCommands.CamZoomWideV.ToByteArray();
            buf[4] = (byte)(0x30 + speed);

            OnLog("Camera #" + camNum.ToString() + " set " + ViscaCommands.CamZoomWideV.ToString() + " to " + speed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }

        public void ZoomWideFast(int camNum)
        {
            // 7 is the top of the accepted 0-7 range.
            ZoomWide(camNum, 0x07);
        }

        public void ZoomTeleFast(int camNum)
        {
            ZoomTele(camNum, 0x07);
        }


        /// <summary>
        /// Speeds are clamped to 1-0x18 and swapped into the shared fields only for the
        /// three-argument call, then the previous values are put back.
        /// </summary>
        public void PanTiltAbs(int camNum, int panVal, int tiltVal, byte PanSpeed, byte TiltSpeed)
        {
            if (PanSpeed < 0x01)
                PanSpeed = 0x01;
            if (PanSpeed > 0x18)
                PanSpeed = 0x18;
            if (TiltSpeed < 0x01)
                TiltSpeed = 0x01;
            if (TiltSpeed > 0x18)
                TiltSpeed = 0x18;

            Byte oldPanSpeed = panSpeed;
            Byte oldTiltSpeed = tiltSpeed;
            panSpeed = PanSpeed;
            tiltSpeed = TiltSpeed;
            PanTiltAbs(camNum, panVal, tiltVal);
            panSpeed = oldPanSpeed;
            tiltSpeed = oldTiltSpeed;
        }

        public void PanTiltAbsChangeSpeed(int camNum, int panVal, int tiltVal)
        {
            Byte oldPanSpeed = panSpeed;
            Byte oldTiltSpeed = tiltSpeed;
            // Uses the speeds from SetChangeCamSpeeds; a 0 produced by that scaling is raised to 1
            // by the clamp.
            PanTiltAbs(camNum, panVal, tiltVal, panChangePosSpeed, tiltChangePosSpeed);
            panSpeed = oldPanSpeed;
            tiltSpeed = oldTiltSpeed;
        }
        public void PanTiltAbsFast(int camNum, int panVal, int tiltVal)
        {
            Byte oldPanSpeed = panSpeed;
            Byte oldTiltSpeed = tiltSpeed;
            // The fastest speeds all lie within the 1-0x18 clamp, so they are sent unchanged.
            PanTiltAbs(camNum, panVal, tiltVal, fastestPanSpeed, fastestTiltSpeed);
            panSpeed = oldPanSpeed;
            tiltSpeed = oldTiltSpeed;
        }
        /// <summary>
        /// Picks the template by model, writes speeds into bytes 4 and 5, clamps the target to
        /// ±CameraMaxX/±CameraMaxY, encodes negatives as two's complement in 16 or 20 bits, and
        /// sends the encoded goals through SendChangePositionCommand with wait.
        /// </summary>
        public virtual void PanTiltAbs(int camNum, int panVal, int tiltVal)
        {
            byte[] buf = ViscaCommands.CamPTDAbsPos.ToByteArray();

            if (_comMode == CameraType.BRCH900 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300)
            {
                buf = ViscaCommands.CamPTDAbsPosBRC.ToByteArray();
            }

            // The SRG360 and BRC checks cover separate models, so each model ends with one
            // template.
            if (_comMode == CameraType.SRG360)
            {
                buf = ViscaCommands.CamPTDAbsPosSRG360.ToByteArray();
            }
         

            buf[4] = panSpeed;

            // sentTiltSpeed exists so the log shows the value actually placed in byte 5, which is
            // 0 for the BRC and CR_N models.
            int sentTiltSpeed = tiltSpeed;
            if (_comMode == CameraType.BRCH900 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N300 || _comMode == CameraType.CR_N500)
            {
                buf[5] = 0x00;  // TILT SPEED is FORCED to ZERO
                sentTiltSpeed = 0x00;
            }
            else
            {
                buf[5] = tiltSpeed;  // TILT SPEED now written here
            }

            
            // Boundaries
            if (panVal < -_cameras[camNum - 1].CameraMaxX)
                panVal = -_cameras[camNum - 1].CameraMaxX;
            if (panVal > _cameras[camNum - 1].CameraMaxX)
                panVal = _cameras[camNum - 1].CameraMaxX;

            if (tiltVal < -_cameras[camNum - 1].CameraMaxY)
                tiltVal = -_cameras[camNum - 1].CameraMaxY;
            if (tiltVal > _cameras[camNum - 1].CameraMaxY)
                tiltVal = _cameras[camNum - 1].CameraMaxY;

            if (Math.Abs(panVal) > _cameras[camNum - 1].CameraMaxX)
                panVal = _cameras[camNum - 1].CameraMaxX * Math.Sign(panVal);
            if (Math.Abs(tiltVal) > _cameras[camNum - 1].CameraMaxY)
                tiltVal = _cameras[camNum - 1].CameraMaxY * Math.Sign(tiltVal);




            // PAN & TILT
            int maxVisca = 0xffff;
            // These models use 20-bit position fields, so negatives wrap at 0x100000 instead of
            // 0x10000.
            if (_comMode == CameraType.BRCH900 || _comMode == CameraType.SRG360 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300)
                maxVisca = 0xfffff; // Newer cameras need different leters...

            // Pan -100 becomes 0xFFFF + 1 - 100 = 65436 (0xFF9C) in 16 bits, or 0xFFF9C in 20
            // bits; getPosition undoes this.
            int panGoal;
            int tiltGoal;
  

            //Compensates for negative numbers (two's complement, as getPosition reads them back)
            if (panVal < 0) { panGoal = maxVisca + 1 - Math.Abs(panVal); } else { panGoal = panVal; }

            // For BRCH900, BRCX1000 and CR_N the 20-bit tilt goal is encoded with only 16 bits:
            // -100 gives 0xFFF9C, whose low bits 0xFF9C are the 16-bit two's complement
            // getPosition expects.
            if (tiltVal < 0) { tiltGoal = maxVisca + 1 - Math.Abs(tiltVal); } else { tiltGoal = tiltVal; }




            //Make int into bytes
            byte[] data = new byte[4];
            // Pan is written in place at offset 6, as five nibbles (6-10) for the 20-bit models
            // and four (6-9) otherwise; concatData fills buf itself, so its return value is not
            // needed.
            if (_comMode == CameraType.BRCH900 || _comMode == CameraType.SRG360 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300)
            {
                data = convertHex2Byte32i(panGoal);
            }
            else
            {
                data = convertHex2Byte((ushort)panGoal);
            }
            concatData(buf, data, 6);

            // Only SRG360 sends tilt as five nibbles; tilt starts at 11 after a five-nibble pan
            // and at 10 after a four-nibble one.
            if (_comMode == CameraType.SRG360)
            {
                data = convertHex2Byte32i(tiltGoal);
            }
            else
            {
                data = convertHex2Byte(tiltGoal);
            }
            concatData(buf, data, _comMode == CameraType.BRCH900 || _comMode == CameraType.SRG360 || _comMode == CameraType.BRCX1000 || _comMode == CameraType.CR_N500 || _comMode == CameraType.CR_N300 ? 11 : 10);



            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamPTDAbsPos.ToString() + " " + panVal.ToString() + "/" + tiltVal.ToString() + ", Speed " + panSpeed.ToString() + "/" + sentTiltSpeed.ToString(), LogMessageType.Tx);
            // The goals passed on are the encoded two's-complement values, not the signed ones
            // logged above.
            SendChangePositionCommand(camNum, buf, true, panGoal, tiltGoal);
        }

        /// <summary>
        /// Clamps pan to 1-0x18 and tilt to 1-0x14 and keeps them in the shared fields, so later
        /// Move and PanTiltRel calls also use these speeds.
        /// </summary>
        public void PanTiltRel(int camNum, int panVal, int tiltVal, byte panSpeed, byte tiltSpeed)
        {
            if (panSpeed < 0x01)
                panSpeed = 0x01;
            if (panSpeed > 0x18)
                panSpeed = 0x18;
            if (tiltSpeed < 0x01)
                tiltSpeed = 0x01;
            if (tiltSpeed > 0x14)
                tiltSpeed = 0x14;

            this.panSpeed = panSpeed;
            this.tiltSpeed = tiltSpeed;

            PanTiltRel(camNum, panVal, tiltVal);
        }

        /// <summary>
        /// Fixed limits of ±0x036E (878) pan and ±0x012A (298) tilt apply regardless of
        /// CameraMaxX/Y, always in 16-bit fields at offsets 6 and 10. Pan -10 becomes 0x10000 - 10
        /// = 0xFFF6, sent as 15, 15, 15, 6.
        /// </summary>
        public void PanTiltRel(int camNum, int panVal, int tiltVal)
        {
            byte[] buf = ViscaCommands.CamPTDRelPos.ToByteArray();

            buf[4] = panSpeed;
            buf[5] = tiltSpeed;

            if (Math.Abs(panVal) > 0x036E)
                panVal = 0x036E * Math.Sign(panVal);
            if (Math.Abs(tiltVal) > 0x012A)
                tiltVal = 0x012A * Math.Sign(tiltVal);

            ushort panGoal;
            ushort tiltGoal;

            //Compensate for negative numbers
            if (panVal < 0) { panGoal = (ushort)(0x10000 - (ushort)Math.Abs(panVal)); } else { panGoal = (ushort)panVal; }
            if (tiltVal < 0) { tiltGoal = (ushort)(0x10000 - (ushort)Math.Abs(tiltVal)); } else { tiltGoal = (ushort)tiltVal; }

            //Make short into bytes
            byte[] data = new byte[4];
            data = convertHex2Byte(panGoal);
            concatData(buf, data, 6);

            data = convertHex2Byte(tiltGoal);
            concatData(buf, data, 10);

            OnLog("Camera #" + camNum.ToString() + " " + ViscaCommands.CamPTDRelPos.ToString() + " " + panGoal.ToString() + "/" + tiltGoal.ToString() + ", Speed " + panSpeed.ToString() + "/" + tiltSpeed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, true);
        }

        /// <summary>
        /// Out-of-range speeds make this return without moving or changing the stored speeds; valid
        /// ones are kept for later moves.
        /// </summary>
        public void Move(int camNum, MoveDirection dir, byte panSpeed, byte tiltSpeed)
        {
            if (panSpeed < 0x01 || panSpeed > 0x18)
                return;
            if (tiltSpeed < 0x01 || tiltSpeed > 0x14)
                return;

            this.panSpeed = panSpeed;
            this.tiltSpeed = tiltSpeed;

            Move(camNum, dir);
        }
        /// <summary>
        /// Any direction not listed maps to CamPTDHome.
        /// </summary>
        private ViscaCommands getMoveDirectionViscaCommand(MoveDirection dir)
        {
            ViscaCommands vdir = ViscaCommands.CamPTDHome;
            switch (dir)
            {
                case MoveDirection.Stop:
                    vdir = ViscaCommands.CamPTDStop;
                    break;
                case MoveDirection.Up:
                    vdir = ViscaCommands.CamPTDUp;
                    break;
                case MoveDirection.Down:
                    vdir = ViscaCommands.CamPTDDown;
                    break;
                case MoveDirection.Left:
                    vdir = ViscaCommands.CamPTDLeft;
                    break;
                case MoveDirection.Right:
                    vdir = ViscaCommands.CamPTDRight;
                    break;
                case MoveDirection.UpLeft:
                    vdir = ViscaCommands.CamPTDUpLeft;
                    break;
                case MoveDirection.UpRight:
                    vdir = ViscaCommands.CamPTDUpRight;
                    break;
                case MoveDirection.DownLeft:
                    vdir = ViscaCommands.CamPTDDownLeft;
                    break;
                case MoveDirection.DownRight:
                    vdir = ViscaCommands.CamPTDDownRight;
                    break;
            }
            return vdir;
        }
        /// <summary>
        /// The shared speeds go into bytes 4 and 5 of whichever template is chosen, stop and home
        /// included, and the packet is sent without waiting.
        /// </summary>
        public void Move(int camNum, MoveDirection dir)
        {
            ViscaCommands move = getMoveDirectionViscaCommand(dir);
            byte[] buf = move.ToByteArray();

            buf[4] = panSpeed;
            buf[5] = tiltSpeed;

            OnLog("Camera #" + camNum.ToString() + " " + move.ToString() + " " + panSpeed.ToString() + "/" + tiltSpeed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }
        /// <summary>
        /// Uses the slow speeds from SetSlowCamSpeeds and leaves the shared fast speeds untouched.
        /// </summary>
        public void MoveSlowly(int camNum, MoveDirection dir)
        {
            ViscaCommands move = getMoveDirectionViscaCommand(dir);
            byte[] buf = move.ToByteArray();

            buf[4] = panSlowSpeed;
            buf[5] = tiltSlowSpeed;

            OnLog("Camera #" + camNum.ToString() + " " + move.ToString() + " " + panSlowSpeed.ToString() + "/" + tiltSlowSpeed.ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }

        /// <summary>
        /// speed is on a 0-10 scale and rounded, unlike the truncating Set*CamSpeeds: speed 3 gives
        /// pan 24 * 0.3 = 7.2, rounded to 7, and tilt 20 * 0.3 = 6 with the default ceilings. The
        /// results go into the packet as they are.
        /// </summary>
        public void MoveWithSpeed(int camNum, MoveDirection dir, int speed)
        {
            ViscaCommands move = getMoveDirectionViscaCommand(dir);
            byte[] buf = move.ToByteArray();
            buf[4] = (byte)Math.Round((float)fastestPanSpeed * (float)speed / 10f);
            buf[5] = (byte)Math.Round((float)fastestTiltSpeed * (float)speed / 10f);

            OnLog("Camera #" + camNum.ToString() + " " + move.ToString() + " " + buf[4].ToString() + "/" + buf[5].ToString(), LogMessageType.Tx);
            SendCommand(camNum, buf, false);
        }

        public void MoveHome(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamPTDHome, false);
        }

        public void MoveReset(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamPTDReset, false);
        }

        public void MoveStop(int camNum)
        {
            SendCommandInternal(camNum, ViscaCommands.CamPTDStop);
        }
        #endregion

        #region D70 specific commands

        /// <summary>
        /// Each of these toggles sends one of a pair of fixed commands; the false passed is
        /// longTimeout, so these sends still wait.
        /// </summary>
        public void TargetTracking(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, ViscaCommands.CamATModeOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamATModeOff, false);
            }
        }
        public void TargetTrackingAutoExposure(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, ViscaCommands.CamATAEOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamATAEOff, false);
            }
        }

        public void TargetTrackingAutoZoom(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, ViscaCommands.CamATAutoZoomOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamATAutoZoomOff, false);
            }
        }

        public void DisplayTrackingFrame(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, ViscaCommands.CamATMDFrameDispOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamATMDFrameDispOff, false);
            }
        }

        public void TargetTrackingOffset(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, ViscaCommands.CamATOffsetOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamATOffsetOff, false);
            }
        }

        /// <summary>
        /// mode 0-2 picks one of three consecutive ViscaCommands members from CamATChase1 by enum
        /// arithmetic; larger values send nothing.
        /// </summary>
        public void TargetTrackingChease(int camNum, byte mode)
        {
            if (mode > 2)
                return;
            byte[] buf = (ViscaCommands.CamATChase1 + mode).ToByteArray();
            SendCommand(camNum, buf, true);
        }


        /// <summary>
        /// Same enum arithmetic from CamATEntry1, for modes 0-3.
        /// </summary>
        public void TargetStudyMode(int camNum, byte mode)
        {
            if (mode > 3)
                return;

            byte[] buf = (ViscaCommands.CamATEntry1 + mode).ToByteArray();
            SendCommand(camNum, buf, true);
        }

        public void TargetLostInfo(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamATLostInfo, false);
        }

        public void MotionDetection(int camNum, bool enable)
        {
            if (enable)
            {
                SendCommand(camNum, ViscaCommands.CamMDModeOn, false);
            }
            else
            {
                SendCommand(camNum, ViscaCommands.CamMDModeOff, false);
            }
        }

        public void MotionDetectionFrame(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamMDFrame, false);
        }

        public void MotionDetectionDetect(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamMDDetect, false);
        }

        public void MotionDetectionLostInfo(int camNum)
        {
            SendCommand(camNum, ViscaCommands.CamMDLostInfo, false);
        }

        /// <summary>
        /// Byte 3 of the template is offset by the DetectingCondition value, with one extra step
        /// for DisplayTime; condition must be 0-0x0F or nothing is sent, and it goes into byte 5.
        /// </summary>
        public void MotionAdjust(int camNum, DetectingCondition dc, byte condition)
        {
            byte[] buf = ViscaCommands.CamMDAdjustY.ToByteArray();
            buf[3] += (byte)dc;

            if (dc == DetectingCondition.DisplayTime)
                buf[3]++;

            if (condition > 0x0F)
                return;
            buf[5] = condition;
            SendCommand(camNum, buf, true);
        }

        public void MotionRefreshMode(int camNum, byte mode)
        {
            // Modes 0-2 are counted from CamMDRef1 by enum arithmetic.
            if (mode > 2)
                return;

            byte[] buf = (ViscaCommands.CamMDRef1 + mode).ToByteArray();
            SendCommand(camNum, buf, true);
        }

        public void MotionRefreshTime(int camNum, byte time)
        {
            // time 0-0x0F goes into byte 5; larger values send nothing.
            if (time > 0x0f)
                return;
            byte[] buf = ViscaCommands.CamMDRefTime.ToByteArray();
            buf[5] = time;
            SendCommand(camNum, buf, true);
        }




        public void SetTallyGreen(int camNum)
        {
            // SABER_X and SABER_IP20 use their own tally commands; tally commands are sent without
            // waiting.
            SendCommandInternal(camNum, _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20 ? ViscaCommands.CamTallyAngekisGreen : ViscaCommands.CamTallyGreen);
        }

        public void SetTallyRed(int camNum)
        {
            SendCommandInternal(camNum, _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20 ? ViscaCommands.CamTallyAngekisRed : ViscaCommands.CamTallyRed);
        }

        public void SetTallyOff(int camNum)
        {
            SendCommandInternal(camNum, _comMode == CameraType.SABER_X || _comMode == CameraType.SABER_IP20  ? ViscaCommands.CamTallyAngekisOff : ViscaCommands.CamTallyOff);
        }

        #endregion

        public void RecallPreset(int camNum, int preset)
        {
            byte[] buf = ViscaCommands.CamPresetRecall.ToByteArray();
            // preset is truncated to a byte in byte 5; the send waits, with no retries and the
            // long timeout.
            buf[5] = (byte)preset;
            SendCommand(camNum, buf, true, 0, true);
        }

        /// <summary>
        /// Sends the fixed ramp-curve command without waiting; getRampCurveInqCanon reads the
        /// setting back as a raw byte.
        /// </summary>
        public void SetRampSharp(int camNum)
        {
            SendCommandInternal(camNum, ViscaCommands.CamRampCurve);
        }

        public void SetAutoTracking(int camNum, bool on)
        {
            if (on == true)
            {
                SendCommandInternal(camNum, ViscaCommands.CamAutoTrackingOn);
            }
            else
            {
                SendCommandInternal(camNum, ViscaCommands.CamAutoTrackingOff);
            }
        }


        /// <summary>
        /// VISCA moves already wait for their completion reply, so there is nothing left to wait for.
        /// </summary>
        public void WaitForChange(int camNum)
        {
        }

        #region private functions

        /// <summary>
        /// Overload for fixed commands: logs, converts the template and sends with wait true and no
        /// retries. Camera number 8 is logged as all cameras.
        /// </summary>
        protected void SendCommand(int camNum, ViscaCommands cmd, bool longTimeout = false)
        {
            if (camNum == 8) { OnLog("All cameras: " + cmd.ToString(), LogMessageType.Tx); }
            else
            {
                OnLog("Camera #" + camNum.ToString() + " " + cmd.ToString(), LogMessageType.Tx);
            }
            byte[] buf = cmd.ToByteArray();
            SendCommand(camNum, buf, true, 0, longTimeout);
        }
        /// <summary>
        /// Same as the overload above, but sends without waiting and always with the normal
        /// timeout.
        /// </summary>
        private void SendCommandInternal(int camNum, ViscaCommands msg)
        {
            if (camNum == 8) { OnLog("All cameras: " + msg.ToString(), LogMessageType.Tx); }
            else
            {
                OnLog("Camera #" + camNum.ToString() + " " + msg.ToString(), LogMessageType.Tx);
            }
            byte[] buf = msg.ToByteArray();

            SendCommand(camNum, buf, false);
        }

        /// <summary>
        /// Logs the inquiry name, then delegates to the abstract byte-array Inquiry.
        /// </summary>
        private byte[] Inquiry(int camNum, CameraInquiryCode msg) // Returns the bytes to check
        {
            OnLog("Camera #" + camNum.ToString() + " " + msg.ToString(), LogMessageType.Tx);
            byte[] buf = msg.ToByteArray();

            return Inquiry(camNum, buf);
        }

        /// <summary>
        /// Recognises a 4-byte error reply: low nibble of byte 0 is 0, byte 1 is 0x60-0x62 and byte
        /// 2 is the ViscaError code. The reported number is byte 0's high nibble minus 8, so 0x90
        /// gives command #1; anything else yields Unknown.
        /// </summary>
        protected string ResponseError(byte[] res)
        {
            if (res != null && res.Length == 4 && LowNibble(res[0]) == 0x00 && (res[1] == 0x60 || res[1] == 0x61 || res[1] == 0x62))
            {
                int n = HighNibble(res[0]) - 8;
                string text = null;
                ViscaError error = (ViscaError)res[2];
                switch (error)
                {
                    case ViscaError.ErrSyntax:
                        text = "Syntax";
                        break;
                    case ViscaError.ErrBufferFull:
                        text = "Full";
                        break;
                    case ViscaError.ErrCanceled:
                        text = "Canceled";
                        break;
                    case ViscaError.ErrNoSocket:
                        text = "No Socket";
                        break;
                    case ViscaError.ErrNotExecutable:
                        text = "Not executable";
                        break;
                    default:
                        text = "Unknown";
                        break;
                }
                text += " Error for command #" + n.ToString();
                return text;
            }
            else
                return "Unknown";
        }
        /// <summary>
        /// Upper four bits shifted down: 0x90 gives 9.
        /// </summary>
        private byte HighNibble(byte b)
        {
            return (byte)(b >> 4);
        }

        /// <summary>
        /// Lower four bits only: 0x61 gives 1.
        /// </summary>
        private byte LowNibble(byte b)
        {
            return (byte)(b & 0x0f);
        }


        /// <summary>
        /// Keeps the upper four bits in place: 0xAB gives 0xA0.
        /// </summary>
        public byte HiMask(byte data)
        {
            return (byte)(data & 0xf0);
        }


        /// <summary>
        /// Splits the low 16 bits into four bytes of one nibble each, most significant first:
        /// 0x1234 gives 1, 2, 3, 4. Higher bits are dropped, which is how a 20-bit tilt goal fits a
        /// 16-bit field.
        /// </summary>
        private byte[] convertHex2Byte(int hex)
        {
            byte[] buf = { 0, 0, 0, (byte)(hex & 0x000f) };
            buf[2] = (byte)((hex & 0x00f0) >> 4);
            buf[1] = (byte)((hex & 0x0f00) >> 8);
            buf[0] = (byte)((hex & 0xf000) >> 12);
            return buf;
        }

        /// <summary>
        /// Same for 20 bits into five bytes: 0x12345 gives 1, 2, 3, 4, 5, and bits above 19 are
        /// dropped.
        /// </summary>
        private byte[] convertHex2Byte32i(int hex)
        {
            byte[] buf = { 0, 0, 0, 0, (byte)(hex & 0x000f) };
            buf[3] = (byte)((hex & 0x00f0) >> 4);
            buf[2] = (byte)((hex & 0x0f00) >> 8);
            buf[1] = (byte)((hex & 0xf000) >> 12);
            buf[0] = (byte)((hex & 0xf0000) >> 16);
            return buf;
        }

        /// <summary>
        /// Inverse of convertHex2Byte: four bytes from pos weighted 0x1000, 0x100, 0x10 and 1, so
        /// 1, 2, 3, 4 gives 0x1234; buf must reach index pos + 3.
        /// </summary>
        private ushort convertByte2Hex(byte[] buf, int pos)
        {
            ushort hex = 0;
            hex += buf[pos + 3];
            hex += (ushort)(buf[pos + 2] * 0x10);
            hex += (ushort)(buf[pos + 1] * 0x100);
            hex += (ushort)(buf[pos] * 0x1000);
            return hex;
        }

        /// <summary>
        /// Five-byte version: 1, 2, 3, 4, 5 from pos gives 0x12345 (74565); buf must reach index
        /// pos + 4.
        /// </summary>
        private int convertByte2Hex32i(byte[] buf, int pos)
        {
            int hex = 0;
            hex += buf[pos + 4];
            hex += buf[pos + 3] * 0x10;
            hex += buf[pos + 2] * 0x100;
            hex += buf[pos + 1] * 0x1000;
            hex += buf[pos] * 0x10000;
            return hex;
        }

        /// <summary>
        /// Returns a new array of buf.Length + data.Length with buf at the start and data copied
        /// from startPos; startPos + data.Length must not exceed that length.
        /// </summary>
        private byte[] appendData(byte[] buf, byte[] data, int startPos)
        {
            byte[] c = new byte[buf.Length + data.Length];
            buf.CopyTo(c, 0);
            data.CopyTo(c, startPos);

            return c;
        }

        /// <summary>
        /// Overwrites buf in place from startPos and returns the same array; if data would run past
        /// the end nothing is written and null is returned, so a 9-byte buf with 4 bytes at 6 needs
        /// 10 and gets null.
        /// </summary>
        private byte[] concatData(byte[] buf, byte[] data, int startPos)
        {
            int length = data.Length;
            if (length + startPos > buf.Length)
                return null;
            for (int n = 0; n < length; n++)
            {
                buf[startPos] = data[n];
                startPos++;
            }

            return buf;
        }

        #endregion
    }
}
