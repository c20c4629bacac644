/*
 * Coordinates a group of PTZ cameras with a video switcher and an optional S-Video capture device.
 * The constructor picks one camera driver by camera type and forwards its log messages to the Log
 * event. initCameras and initSwitcher must run before most commands take effect, because they set
 * CamerasOn and SwitcherOn. Camera commands target the program camera (_cameraActive), or the
 * preview camera (_cameraPreview) when PreviewMode is on, and skip any number above the driver's
 * camera count. Selections are pushed to the switcher through Index and Index2, and the switcher's
 * InputChanged event writes back into _cameraActive; closeControl detaches, closes and optionally
 * powers everything down.
 */
using System;
using Elrofen.Cameras.Serial.Switcher;
using Elrofen.Cameras.Serial.ViscaDriver;
using Elrofen.Cameras.Web.AwDriver;
using System.Net;

namespace Elrofen.Cameras
{
    public class CameraControl
    {
        /// <summary>
        /// Signature shared by this class's Log event and the camera driver's Log event, so driver
        /// messages can be relayed unchanged.
        /// </summary>
        public delegate void LogHandler(string message, LogMessageType type);

        /// <summary>
        /// Raised through OnLog with messages relayed from the camera driver and, for ATEM-family
        /// and AvHSW10 switchers, from the switcher.
        /// </summary>
        public event LogHandler Log;

        /// <summary>
        /// Driver chosen in the constructor for the camera type; every pan, tilt, zoom, focus,
        /// exposure and power command goes through it.
        /// </summary>
        ICameraControl ViscaDriver;
        /// <summary>
        /// Null until initSwitcher runs and null again after closeControl; the Preview methods and
        /// VideoHeight, VideoWidth and UploadMedia read it without a null check, so initSwitcher
        /// must run first.
        /// </summary>
        ISwitcher Switcher;
        /// <summary>
        /// Set to true only at the end of a successful initCameras; most camera commands do nothing
        /// while it is false.
        /// </summary>
        bool CamerasOn;
        /// <summary>
        /// Set after the switcher opens in initSwitcher and also writable through SwitcherActive;
        /// SelectCamera only writes to the switcher while it is true.
        /// </summary>
        bool SwitcherOn;
        /// <summary>
        /// When false, initSwitcher still builds and opens a basic Kramer switcher on the
        /// configured port.
        /// </summary>
        bool _switcherEnabled;
        bool _isPrivate;
        /// <summary>
        /// Brightness saved when entering private mode by exposure; -1 means the camera was on auto
        /// exposure.
        /// </summary>
        int PrivateSetting;
        /// <summary>
        /// Switcher input that carries S-Video; SVideoPos keeps it in 1..8.
        /// </summary>
        int _svideoPos = 5;
        /// <summary>
        /// Camera numbers are 1-based, matching the i + 1 numbering used when looping over the
        /// driver's cameras.
        /// </summary>
        int _cameraActive = 1;
        int _cameraPreview = 1;
        /// <summary>
        /// The three speed defaults are only stored here; the driver receives a speed only when its
        /// setter is called.
        /// </summary>
        int _fastSpeedRelative = 10;
        int _speedChangePos = 5;
        int _slowSpeedRelative = 1;
        /// <summary>
        /// Zoom speed in 0..7; like the speeds above, the default is not sent to the driver until
        /// ZoomSpeed is set.
        /// </summary>
        int _zoomSpeed = 4;
        /// <summary>
        /// Decides whether camera commands address _cameraPreview (true) or _cameraActive (false).
        /// </summary>
        bool _previewMode;
        /// <summary>
        /// When true, selecting input 8 or higher turns on the capture device instead of routing
        /// the switcher.
        /// </summary>
        bool _useOsprey;
        bool _atemPreview = false;
        public bool ATEMPreviewOn { 
            get { return _atemPreview; } 
            set { _atemPreview = value; } 
        }
        /// <summary>
        /// Built in the constructor from the capture card name whether or not Osprey use is
        /// enabled; initOspreySvideo calls its init.
        /// </summary>
        Serial.Switcher.OspreySVideo _svideo;

        /// <summary>
        /// Static display names for camera models, 20 entries; nothing in this class indexes into
        /// it.
        /// </summary>
        public static string[] CameraTypeName = new string[]
        {
            "CM60",
            "CM70",
            "SRG-360",
            "CM93",
            "CR-N500",
            "AW UE70",
            "AW UE150",
            "AW UE80",
            "AW UE50",
            "AW HE130",
            "AW HE120",
            "VC-A50P",
            "VC-TR40",
            "SRG-300H",
            "VC-A70P",
            "SRGX400",
            "CR-N300",
            "SabrX",
            "SRG-300SE",
            "SABER-IP20"
        };

        /// <summary>
        /// Static display names for switcher models, 15 entries; nothing in this class indexes into
        /// it.
        /// </summary>
        public static string[] SwitcherTypeName = new string[]
        {
            "None",
            "Basic Kramer",
            "Enhanced Kramer",
            "Vidon8x4",
            "ATEM Television Studio",
            "ATEM Television Studio 4K",
            "ATEM Software Control",
            "1RU OBS Software Control",
            "ATEM2ME Software Control",
            "ATEM Mini Software Control",
            "NDI Sources",
            "Vidon Web Control",
            "HuddleCam HC3",
            "HuddleCam HC2",
            "Avectis HybridSwitch"
        };

        int _switchport;
        switcherType _switcher;
        /// <summary>
        /// Passed unchanged to NDISourceSwitcher by initSwitcher; may be null, which is the
        /// constructor default.
        /// </summary>
        string[] _ndiAddresses; //set if switcher using NDI protocol
        /// <summary>
        /// Address used for both the ATEM-family switchers and the AvHSW10 switcher.
        /// </summary>
        string _ATEMaddress;
        bool _ATEMcutTransistion;
        int _ATEMmixRate;
        bool _ATEMoverlay;
        /// <summary>
        /// Same address array that the constructor passes to the IP camera drivers.
        /// </summary>
        IPAddress[] _ips;
        CameraType camType;
        /// <summary>
        /// Chooses the input argument for the ATEMTvHD switcher in initSwitcher: 1 when true, 5
        /// otherwise.
        /// </summary>
        bool atem8Input;

        /// <summary>
        /// Only stores settings and builds the camera driver and the S-Video object; it does not
        /// contact the switcher or initialise cameras. The if/else chain takes the first matching
        /// group, and any camera type not named in it falls through to the serial driver on
        /// viscaPort, the only place viscaPort is used. Any failure is rethrown as a plain
        /// Exception carrying just the inner message, not the inner exception.
        /// </summary>
        public CameraControl(int viscaPort, int switchPort, int camtimeout, switcherType switchertype, CameraType camMode, string captureCardName, bool useOsprey, string ATEMaddress, bool cutTransisition, int mixRate, bool ATEMPreviewOn, bool switcherOn, IPAddress[] ips, bool ATEMoverlay, bool atem8input = false, string[] ndiAddresses = null, bool logAllData = false)
        {
            try
            {
                _switcherEnabled = switcherOn;
                _switcher = switchertype;
                _ndiAddresses = ndiAddresses;
                _switchport = switchPort;
                _ATEMaddress = ATEMaddress;
                _ATEMcutTransistion = cutTransisition;
                _ATEMmixRate = mixRate;
                _ATEMoverlay = ATEMoverlay;
                _ips = ips;
                camType = camMode;
                atem8Input = atem8input;

                // IP driver shared by the SRG, BRCX1000, CR-N and SABER groups; camtimeout and
                // logAllData pass straight to it.
                if (camMode == CameraType.SRG || camMode == CameraType.SRG360 || camMode == CameraType.BRCX1000 || camMode == CameraType.CR_N500 || camMode == CameraType.SRGX400 || camMode == CameraType.CR_N300 || camMode == CameraType.SABER_X || camMode == CameraType.SABER_IP20) ViscaDriver = new SRGViscaCamerasOverIP(ips, camtimeout, camMode, logAllData);
                else if (camMode == CameraType.CM60 || camMode == CameraType.CM70 || camMode == CameraType.CM93)
                {
                    ViscaDriver = new AvonicViscaCamerasOverIP(ips, camtimeout, camMode, logAllData);
                }
                else if (camMode == CameraType.VC_A50P || camMode == CameraType.VC_A70P || camMode == CameraType.VC_TR40)
                {
                    ViscaDriver = new LumensViscaCamerasOverIP(ips, camtimeout, camMode, logAllData);
                }
                else if (camMode == CameraType.AW_UEXX) ViscaDriver = new PanasonicCameras(ips, camtimeout, camMode, logAllData, 31000);
                else ViscaDriver = new ViscaCamerasOverSerial(viscaPort, camtimeout, camMode);
                _atemPreview = ATEMPreviewOn;
                // Driver messages go through OnLog to Log subscribers; the handler is an anonymous
                // lambda, so it cannot be unsubscribed by name later.
                ViscaDriver.Log += new LogHandler((a,b) => { OnLog(a, b); });
                _svideo = new OspreySVideo(captureCardName);
                _useOsprey = useOsprey;                
            }
            catch (Exception e)
            {
                // Only the inner message text survives this rethrow; the original stack trace and
                // exception type are dropped.
                throw new Exception("Failed to initialize cameras. \r\n" + e.Message);
            }
        }


        /// <summary>
        /// Raised by SetActiveCamera when the switcher reports a new program input.
        /// </summary>
        public event SwitchInputHandler InputChanged;

        /// <summary>
        /// Reports the type of the switcher object that is actually open, so it is None before
        /// initSwitcher and after closeControl; the constructor's _switcher field, used elsewhere,
        /// can differ, for example Kramer is built when switching is disabled.
        /// </summary>
        public switcherType SwitcherType
        {
            get
            {
                if (Switcher != null) return Switcher.SwitcherType;
                return switcherType.None;
            }
        }

        /// <summary>
        /// Read from the driver's CommunicationMode on every call, so all the camera-type branches
        /// below follow the driver rather than the constructor argument.
        /// </summary>
        public CameraType CameraType { get { return ViscaDriver.CommunicationMode; } }

        public bool CamerasActive { get { return CamerasOn; } }

        public void OnLog(string message, LogMessageType type)
        {
            if (Log != null) Log(message, type);
        }

        /// <summary>
        /// Handler for the switcher's InputChanged: it updates _cameraActive and re-raises the
        /// event, but unlike SelectCamera it never writes Switcher.Index, so the switcher's own
        /// change is not sent back to it.
        /// </summary>
        private void SetActiveCamera(int cam)
        {
            _cameraActive = cam;
            if (InputChanged != null) InputChanged(cam);
        }
        /// <summary>
        /// Upper bound for every camera-number check in this class; inputs above it, such as
        /// S-Video or extra switcher inputs, are skipped by camera commands.
        /// </summary>
        public int NumberofCameras { get { return ViscaDriver.NumberofCams;  } }

        public bool PreviewMode { get { return _previewMode; } set { _previewMode = value; } }

        public int LiveCamera { get { return _cameraActive; } }

        /// <summary>
        /// The getter follows PreviewMode. The setter treats values below 8 as camera inputs (for
        /// ATEM2ME every value is) and 8 and above as the S-Video path. For example, value 3
        /// outside preview mode sets _cameraActive to 3, cuts the switcher to input 3, turns all
        /// tallies green and camera 3 red on tally models, and switches S-Video capture off.
        /// </summary>
        public int SelectCamera
        {
            get
            {
                if (_previewMode) return _cameraPreview;
                return _cameraActive;
            }
            set
            {
                if (value < 8 || _switcher == Elrofen.Cameras.Serial.Switcher.switcherType.ATEM2ME)
                {
                    // In preview mode only the preview camera and the switcher's Index2 change;
                    // tallies and S-Video state are left alone.
                    if (_previewMode)
                    {
                        _cameraPreview = value;
                        if (SwitcherActive) Switcher.Index2 = value;
                    }
                    else
                    {
                        // On an ATEMTv switcher the outgoing program camera is stored as the
                        // preview camera before being replaced.
                        if(Switcher?.SwitcherType == switcherType.ATEMTv)
                        {
                            _cameraPreview = _cameraActive;
                        }

                        _cameraActive = value;
                        if (SwitcherActive) Switcher.Index = value;
                        // Tally failures are only written to the console, so a driver error here
                        // does not undo the switch already sent above.
                        try
                        {
                            if (CamerasOn)
                            {
                                // Only these four camera types get tally commands: all cameras are
                                // set green first, then the new program camera red.
                                if (CameraType == CameraType.CM70 || CameraType == CameraType.CM93 || CameraType == CameraType.SABER_X || CameraType == CameraType.SABER_IP20)
                                {
                                    for (int i = 0; i < NumberofCameras; i++)
                                    {
                                        ViscaDriver.SetTallyGreen(i + 1);
                                    }
                                    // A selection above the camera count, such as an extra
                                    // switcher input, leaves every tally green.
                                    if (value <= NumberofCameras)
                                    {
                                        ViscaDriver.SetTallyRed(value);
                                    }
                                }
                            }
                        }
                        catch (Exception e) { Console.WriteLine(e.ToString()); }

                        // Choosing a camera input always turns S-Video capture off if it was on.
                        if (_svideo.SVideoOn)
                        {
                            _svideo.SVideoOn = false;
                        }
                    }
                }
                else
                {
                    // With Osprey capture, the switcher is not touched and preview mode is
                    // ignored; only _cameraActive and the capture state change.
                    if (_useOsprey)
                    {
                        _cameraActive = value;
                        _svideo.SVideoOn = true;
                    }
                    else
                    {
                        if (_previewMode)
                        {
                            _cameraPreview = value;
                            if (SwitcherActive) Switcher.Index2 = SVideoPos;
                        }
                        else
                        {
                            _cameraActive = value;
                            // Value 8 routes the switcher to SVideoPos (5 by default); every value
                            // of 9 or more routes it to input 9.
                            if (SwitcherActive) if(value == 8)Switcher.Index = SVideoPos; else Switcher.Index = 9;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter acts only when the open switcher is ATEMTv or OBS; with any other switcher,
        /// or none, the assignment is silently ignored. Values below 8 go to Index2, and higher
        /// values follow the same Osprey or SVideoPos rules as SelectCamera.
        /// </summary>
        public int SelectCameraPreview
        {
            get { return _cameraPreview; }
            set
            {
                if (Switcher?.SwitcherType == switcherType.ATEMTv || Switcher?.SwitcherType == switcherType.OBS)
                {
                    if (value < 8)
                    {
                        _cameraPreview = value;
                        if (SwitcherActive) Switcher.Index2 = value;
                    }
                    else
                    {
                        if (_useOsprey)
                        {
                            _cameraActive = value;
                            _svideo.SVideoOn = true;
                        }
                        else
                        {
                            _cameraPreview = value;
                            if (SwitcherActive) Switcher.Index2 = SVideoPos;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CamerasOn is set only after every step succeeds, so a failure leaves all camera commands
        /// inactive. On a reload only the driver init, auto exposure and autofocus steps run;
        /// otherwise each camera is first reset (SRG, SRG360, BRCX1000) or powered on (all other
        /// types), and tally models are turned green. Errors are rethrown with the full inner
        /// ToString.
        /// </summary>
        public void initCameras(bool isReload)
        {
            try
            {

                ViscaDriver.InitCameras();
                
                if (!isReload)
                {
                    for (int i = 0; i < NumberofCameras; i++)
                    {
                        // These three types get a position reset instead of a power-on command.
                        if (CameraType == CameraType.SRG || CameraType == CameraType.SRG360 || CameraType == CameraType.BRCX1000)
                        {
                            ViscaDriver.MoveReset(i + 1);
                        }
                        else
                        {
                            ViscaDriver.setPower(i + 1, true, true);
                        }

                        if (CameraType == CameraType.CM70 || CameraType == CameraType.CM93 || CameraType == CameraType.SABER_X || CameraType == CameraType.SABER_IP20)
                        {
                            ViscaDriver.SetTallyGreen(i + 1);
                        }
                    }
                }

                ViscaDriver.setAllExposureMode(AEMode.Auto);
                ViscaDriver.setAllAutoFocusMode();

                CamerasOn = true;
            }
            catch (Exception e)
            {
                throw new Exception("Error initializing cameras. " + e.ToString());
            }
        }

        /// <summary>
        /// Any open switcher is closed and dropped first, so calling this again rebuilds the
        /// connection. The switcher is chosen from _switcher, and SwitcherOn is set only after Open
        /// succeeds, so a failed open leaves SwitcherOn as it was. Only the ATEM-family and AvHSW10
        /// branches subscribe InputChanged and Log; NDI and Kramer switchers report neither back to
        /// this class.
        /// </summary>
        public void initSwitcher()
        {
            if (Switcher != null)
            {
                Switcher.Close();
                Switcher = null;
            }
            if (_switcherEnabled)
            {
                if (_switcher == switcherType.ATEMTv ||
                    _switcher == switcherType.ATEMTvHD ||
                    _switcher == switcherType.ATEMConstellation ||
                    _switcher == switcherType.ATEM2ME ||
                    _switcher == switcherType.ATEMMini ||
                    _switcher == switcherType.AvHSW10)
                {
                    // ATEMMini, ATEMConstellation and ATEM2ME share a constructor call with the
                    // fifth argument 1; ATEMTvHD uses 1 or 5 depending on atem8Input, and ATEMTv
                    // uses 3.
                    if (_switcher == switcherType.ATEMMini || _switcher == switcherType.ATEMConstellation || _switcher == switcherType.ATEM2ME)
                    {
                        try
                        {
                            Switcher = new ATEMWorldCasterMultiFormat(_ATEMaddress, _ATEMcutTransistion, _ATEMmixRate, _ATEMoverlay, 1, _switcher);
                            Switcher.InputChanged += new SwitchInputHandler(SetActiveCamera);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occured when attempting to init the Video Switcher. " + e.Message);
                        }
                    }
                    else if (_switcher == switcherType.ATEMTvHD)
                    {
                        try
                        {
                            Switcher = new ATEMWorldCasterMultiFormat(_ATEMaddress, _ATEMcutTransistion, _ATEMmixRate, _ATEMoverlay, (atem8Input ? 1 : 5), _switcher);
                            Switcher.InputChanged += new SwitchInputHandler(SetActiveCamera);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occured when attempting to init the Video Switcher. " + e.Message);
                        }
                    }
                    else if(_switcher == switcherType.AvHSW10)
                    {
                        try
                        {
                            Switcher = new AvHSW10Switcher(_ATEMaddress);
                            Switcher.InputChanged += new SwitchInputHandler(SetActiveCamera);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error trying to attach to the AvHSW10Switcher at " + _ATEMaddress + " :" + e.Message);
                        }
                    }
                    else
                    {
                        try
                        {
                            if(Switcher==null)Switcher = new ATEMWorldCasterMultiFormat(_ATEMaddress, _ATEMcutTransistion, _ATEMmixRate, _ATEMoverlay, 3, _switcher);
                            Switcher.InputChanged += new SwitchInputHandler(SetActiveCamera);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occured when attempting to init the Video Switcher. " + e.Message);
                        }
                    }
                    // Runs for every ATEM-family and AvHSW10 branch; LogSwitcher is a named method
                    // so closeControl can remove it again.
                    Switcher.Log += new SwitchLogHandler(LogSwitcher);
                }
                else if(_switcher == switcherType.NDI)
                {
                        Switcher = new NDISourceSwitcher(_ndiAddresses);
                }
                else
                {
                        Switcher = new KramerSwitcher(_switchport,_switcher);
                }
            }
            else
            {
                // With switching disabled a Kramer switcher is still built and opened, so
                // SwitcherOn still becomes true.
                Switcher = new KramerSwitcher(_switchport, switcherType.Kramer);
            }


            try
            {
                Switcher.Open(false);
                SwitcherOn = true;
            }
            catch (Exception e)
            {
                throw new Exception("Error initializing Switcher. " + e.Message);
            }
        }

        /// <summary>
        /// Must run before S-Video capture is used; failures are rethrown with only the inner
        /// message.
        /// </summary>
        public void initOspreySvideo()
        {
            try
            {
                _svideo.init();
            }
            catch
            (Exception e)
            {
                throw new Exception("Error initializing Osprey svideo capture. " + e.Message);
            }
        }

        void LogSwitcher(string message, LogMessageType type)
        {
            OnLog(message, type);
        }

        /// <summary>
        /// Reads and writes the same flag as SwitcherOn; setting it to false lets selections change
        /// internal state without sending anything to the switcher.
        /// </summary>
        public bool SwitcherActive
        {
            get { return SwitcherOn; }
            set { SwitcherOn = value; }
        }

        /// <summary>
        /// Order matters: handlers are detached before Close so no late switcher events reach this
        /// object, and switcher errors are only written to the console so the cameras are still
        /// shut down. With three cameras, setPower gets false as its third argument for cameras 1
        /// and 2 and true for camera 3. The driver is closed last in every case.
        /// </summary>
        public void closeControl(bool switchCamsOff)
        {
            try
            {
                if (SwitcherOn && Switcher != null)
                {
                    Switcher.Log -= LogSwitcher;
                    Switcher.InputChanged -= SetActiveCamera;
                    Switcher.Close();
                    Switcher = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            if (switchCamsOff && CamerasOn)
            {
                for (int i = 0; i < NumberofCameras; ++i)
                {
                    ViscaDriver.setPower(i + 1, false, (i == NumberofCameras - 1));
                }
            }
            if(ViscaDriver != null)ViscaDriver.CloseCameras();
        }

        /// <summary>
        /// Stops pan and tilt on the camera chosen by PreviewMode; inputs above the camera count
        /// are ignored.
        /// </summary>
        public void moveStop()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                {
                    ViscaDriver.MoveStop(cam);
                }
            }
        }

        /// <summary>
        /// Addresses whatever input the switcher reports as Index2, with no switcher-type check,
        /// unlike the button and zoom preview variants.
        /// </summary>
        public void moveStopPreview()
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
            {
                ViscaDriver.MoveStop(Switcher.Index2);
            }
        }

        /// <summary>
        /// Runs only when forced or when cameras were never initialised. It powers every camera
        /// off, re-inits the driver, powers them on, resets positions and sets auto exposure, in
        /// that order. Unlike initCameras it neither sets CamerasOn nor sets autofocus.
        /// </summary>
        public void resetCameras(bool force = false)
        {
            if (force || (!CamerasOn))
            {
                for (int i = 1; i < (NumberofCameras + 1); ++i)
                {
                    ViscaDriver.setPower(i, false, true);
                }
                ViscaDriver.InitCameras();
                for (int i = 1; i < (NumberofCameras + 1); ++i)
                {
                    ViscaDriver.setPower(i, true, true);
                }
                for (int i = 1; i < (NumberofCameras + 1); ++i)
                {
                    ViscaDriver.MoveReset(i);
                }

                ViscaDriver.setAllExposureMode(AEMode.Auto);
            }
        }

        /// <summary>
        /// Resets the position of every camera, numbered 1 to NumberofCameras, without any power
        /// cycle; it does nothing before initCameras.
        /// </summary>
        public void resetCamerasNoPower()
        {
            if (CamerasOn)
            {
                for (int i = 1; i < (NumberofCameras + 1); ++i)
                {
                    ViscaDriver.MoveReset(i);
                }
            }
        }

        /// <summary>
        /// The speed value is passed straight to the driver; this method does not check its range.
        /// </summary>
        public void moveRelative(MoveDirection dir, int speed)
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                {
                    ViscaDriver.MoveWithSpeed(cam, dir, speed);
                }
            }
        }

        public void moveRelativePreview(MoveDirection dir, int speed)
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
            {
                ViscaDriver.MoveWithSpeed(Switcher.Index2, dir, speed);
            }
        }

        /// <summary>
        /// Slow buttons map to MoveSlowly and Fast buttons to Move in the same eight directions;
        /// any other button value sends nothing.
        /// </summary>
        public void moveRelative(UI.Buttons btn)
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                {
                    switch (btn)
                    {
                        case UI.Buttons.SlowUp: ViscaDriver.MoveSlowly(cam, MoveDirection.Up); break;
                        case UI.Buttons.SlowUpRight: ViscaDriver.MoveSlowly(cam, MoveDirection.UpRight); break;
                        case UI.Buttons.SlowRight: ViscaDriver.MoveSlowly(cam, MoveDirection.Right); break;
                        case UI.Buttons.SlowDownRight: ViscaDriver.MoveSlowly(cam, MoveDirection.DownRight); break;
                        case UI.Buttons.SlowDown: ViscaDriver.MoveSlowly(cam, MoveDirection.Down); break;
                        case UI.Buttons.SlowDownLeft: ViscaDriver.MoveSlowly(cam, MoveDirection.DownLeft); break;
                        case UI.Buttons.SlowUpLeft: ViscaDriver.MoveSlowly(cam, MoveDirection.UpLeft); break;
                        case UI.Buttons.SlowLeft: ViscaDriver.MoveSlowly(cam, MoveDirection.Left); break;
                        case UI.Buttons.FastUp: ViscaDriver.Move(cam, MoveDirection.Up); break;
                        case UI.Buttons.FastUpRight: ViscaDriver.Move(cam, MoveDirection.UpRight); break;
                        case UI.Buttons.FastRight: ViscaDriver.Move(cam, MoveDirection.Right); break;
                        case UI.Buttons.FastDownRight: ViscaDriver.Move(cam, MoveDirection.DownRight); break;
                        case UI.Buttons.FastDown: ViscaDriver.Move(cam, MoveDirection.Down); break;
                        case UI.Buttons.FastDownLeft: ViscaDriver.Move(cam, MoveDirection.DownLeft); break;
                        case UI.Buttons.FastLeft: ViscaDriver.Move(cam, MoveDirection.Left); break;
                        case UI.Buttons.FastUpLeft: ViscaDriver.Move(cam, MoveDirection.UpLeft); break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the open switcher is ATEMTv or OBS, and always targets the switcher's
        /// Index2 input rather than _cameraPreview.
        /// </summary>
        public void moveRelativePreview(UI.Buttons btn)
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
            {
                if(Switcher?.SwitcherType == switcherType.ATEMTv || Switcher?.SwitcherType == switcherType.OBS)
                {
                    switch (btn)
                    {
                        case UI.Buttons.SlowUp: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.Up); break;
                        case UI.Buttons.SlowUpRight: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.UpRight); break;
                        case UI.Buttons.SlowRight: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.Right); break;
                        case UI.Buttons.SlowDownRight: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.DownRight); break;
                        case UI.Buttons.SlowDown: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.Down); break;
                        case UI.Buttons.SlowDownLeft: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.DownLeft); break;
                        case UI.Buttons.SlowUpLeft: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.UpLeft); break;
                        case UI.Buttons.SlowLeft: ViscaDriver.MoveSlowly(Switcher.Index2, MoveDirection.Left); break;
                        case UI.Buttons.FastUp: ViscaDriver.Move(Switcher.Index2, MoveDirection.Up); break;
                        case UI.Buttons.FastUpRight: ViscaDriver.Move(Switcher.Index2, MoveDirection.UpRight); break;
                        case UI.Buttons.FastRight: ViscaDriver.Move(Switcher.Index2, MoveDirection.Right); break;
                        case UI.Buttons.FastDownRight: ViscaDriver.Move(Switcher.Index2, MoveDirection.DownRight); break;
                        case UI.Buttons.FastDown: ViscaDriver.Move(Switcher.Index2, MoveDirection.Down); break;
                        case UI.Buttons.FastDownLeft: ViscaDriver.Move(Switcher.Index2, MoveDirection.DownLeft); break;
                        case UI.Buttons.FastLeft: ViscaDriver.Move(Switcher.Index2, MoveDirection.Left); break;
                        case UI.Buttons.FastUpLeft: ViscaDriver.Move(Switcher.Index2, MoveDirection.UpLeft); break;
                    }
                }
                
            }
        }

        /// <summary>
        /// Out-of-range values throw before anything is stored, so the field and the driver keep
        /// their previous speed.
        /// </summary>
        public int FastSpeedRelative
        {
            get { return _fastSpeedRelative; }
            set
            {
                if (value < 1 || value > 10) throw new Exception("Speed cofigs (Fast) must be between 1 and 10");
                _fastSpeedRelative = value;
                ViscaDriver.SetFastCamSpeeds(value);
            }
        }

        /// <summary>
        /// The 0..7 check means the byte cast never truncates.
        /// </summary>
        public int ZoomSpeed
        {
            get { return _zoomSpeed; }
            set
            {
                if (value < 0 || value > 7) throw new Exception("Zoom speed must be between 0 (slow) and 7 (fast)");
                _zoomSpeed = value;
                ViscaDriver.ZoomSpeed = (byte)value;
            }
        }

        /// <summary>
        /// Targets SelectCamera, so it follows PreviewMode, but it has neither a CamerasOn check
        /// nor a camera-count check, unlike the movement commands.
        /// </summary>
        public int ShutterSpeed
        {
            get
            {
                return ViscaDriver.getShutter(SelectCamera);
            }
            set
            {
                ViscaDriver.setShutter(SelectCamera, value);
            }
        }
        /// <summary>
        /// Like the menu and gamma methods below, it sends to SelectCamera without checking
        /// CamerasOn or the camera count.
        /// </summary>
        public void setWBMode(CameraWhiteBalance mode)
        {
            ViscaDriver.setWBMode(SelectCamera, mode);
        }

        public void setGammaMode(CameraGamma mode)
        {
            ViscaDriver.setGammaMode(SelectCamera, mode);
        }

        public void setMenuDisplayOn()
        {
            ViscaDriver.setMenuDisplayON(SelectCamera);
        }

        public void setMenuDisplayOff()
        {
            ViscaDriver.setMenuDisplayOFF(SelectCamera);
        }

        public void setMenuDisplaySelect()
        {
            ViscaDriver.setMenuDisplaySelect(SelectCamera);
        }

        public CameraGamma getGammaMode()
        {
            return ViscaDriver.getGammaMode(SelectCamera);
        }

        /// <summary>
        /// Same 1..10 rule as FastSpeedRelative; a rejected value changes nothing.
        /// </summary>
        public int SlowSpeedRelative
        {
            get { return _slowSpeedRelative; }
            set
            {
                if (value < 1 || value > 10) throw new Exception("Speed cofigs (Slow) must be between 1 and 10");
                _slowSpeedRelative = value;
                ViscaDriver.SetSlowCamSpeeds(value);
            }
        }

        /// <summary>
        /// Same 1..10 rule; the value is forwarded to the driver's change-speed setting.
        /// </summary>
        public int SpeedChangePos
        {
            get { return _speedChangePos; }
            set
            {
                if (value < 1 || value > 10) throw new Exception("Speed cofigs (Change) must be between 1 and 10");
                _speedChangePos = value;
                ViscaDriver.SetChangeCamSpeeds(value);
            }
        }

        /// <summary>
        /// Used as the switcher input when input 8 is selected without Osprey capture.
        /// </summary>
        public int SVideoPos
        {
            get { return _svideoPos; }
            set
            {
                if (value < 1 || value > 8) throw new Exception("Svideo Connection Point must be betweem 1 and 8");
                _svideoPos = value;
            }
        }

        /// <summary>
        /// Zooms the camera chosen by PreviewMode at the driver's current zoom speed.
        /// </summary>
        public void ZoomWide()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.ZoomWide(cam);
            }
        }

        public void ZoomTele()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.ZoomTele(cam);
            }
        }

        /// <summary>
        /// Both the camera-count check and the ATEMTv/OBS check must pass before the command is
        /// sent.
        /// </summary>
        public void ZoomTelePreview()
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
                if(Switcher?.SwitcherType == switcherType.ATEMTv || Switcher?.SwitcherType == switcherType.OBS)
                    ViscaDriver.ZoomTele(Switcher.Index2);
        }

        /// <summary>
        /// Explicit speed overload; in an unchecked context the byte cast keeps only the low 8
        /// bits, so callers should pass the driver's speed range.
        /// </summary>
        public void ZoomWide(int speed)
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.ZoomWide(cam, (byte)speed);
            }
        }

        /// <summary>
        /// Same guards as ZoomTelePreview, zooming out on the switcher's Index2 input.
        /// </summary>
        public void ZoomWidePreview()
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
                if (Switcher?.SwitcherType == switcherType.ATEMTv || Switcher?.SwitcherType == switcherType.OBS)
                ViscaDriver.ZoomWide(Switcher.Index2);
        }

        public void ZoomWidePreview(int speed)
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
                if (Switcher?.SwitcherType == switcherType.ATEMTv || Switcher?.SwitcherType == switcherType.OBS)
                ViscaDriver.ZoomWide(Switcher.Index2, (byte)speed);
        }

        public void ZoomTele(int speed)
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.ZoomTele(cam, (byte)speed);
            }
        }

        public void ZoomTelePreview(int speed)
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
                if (Switcher?.SwitcherType == switcherType.ATEMTv || Switcher?.SwitcherType == switcherType.OBS)
                ViscaDriver.ZoomTele(Switcher.Index2, (byte)speed);
        }

        /// <summary>
        /// Stops zoom on the camera chosen by PreviewMode.
        /// </summary>
        public void ZoomStop()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.ZoomStop(cam);
            }
        }

        /// <summary>
        /// No switcher-type filter here, so a stop reaches Index2 for any switcher type.
        /// </summary>
        public void ZoomStopPreview()
        {
            if (CamerasOn && Switcher.Index2 <= NumberofCameras)
                ViscaDriver.ZoomStop(Switcher.Index2);
        }

        /// <summary>
        /// Starts a focus move on the camera chosen by PreviewMode; FocusStop ends it.
        /// </summary>
        public void FocusFar()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.FocusFar(cam);
            }
        }

        public void FocusNear()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.FocusNear(cam);
            }
        }

        /// <summary>
        /// Switches the target camera to manual focus without changing the focus value.
        /// </summary>
        public void SetManualFocus()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.setFocusMode(cam, FocusMode.Manual);
            }
        }

        public void FocusStop()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                    ViscaDriver.FocusStop(cam);
            }
        }

        /// <summary>
        /// Returns {pan, tilt, zoom} for any camera from 1 to NumberofCameras; outside that range,
        /// or before initCameras, it returns {0, 0, 0}.
        /// </summary>
        public int[] getPositionFromCam(int camera)
        {
            if (CamerasOn && camera <= NumberofCameras && camera > 0)
            {
                var ptz = ViscaDriver.getPosition(camera);
                var zoom = ViscaDriver.getZoom(camera);
                return new int[]{ptz[0],ptz[1],zoom};
            }
            return new int[3];
        }

        /// <summary>
        /// Same {pan, tilt, zoom} layout as getPositionFromCam, for the camera chosen by
        /// PreviewMode. The setter checks the array length only after the CamerasOn and
        /// camera-count checks pass, so a wrong-length array is silently ignored when they fail.
        /// </summary>
        public int[] Position
        {
            get
            {
                if (CamerasOn)
                {
                    int cam = _previewMode ? _cameraPreview : _cameraActive;
                    if (cam <= NumberofCameras)
                    {
                        var ptz = ViscaDriver.getPosition(cam);
                        var zoom = ViscaDriver.getZoom(cam);
                        return new int[] { ptz[0], ptz[1], zoom };
                    }
                }
                return new int[3];
            }
            set
            {
                if (CamerasOn)
                {
                    int cam = _previewMode ? _cameraPreview : _cameraActive;
                    if (cam <= NumberofCameras)
                    {
                        if (value.Length != 3) throw new Exception("Must send 3 input values into Position Variable");
                        // Pan and tilt are sent first, then zoom, cast to ushort.
                        ViscaDriver.PanTiltAbsFast(cam, value[0], value[1]);
                        ViscaDriver.setZoom(cam, (ushort)value[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true (auto) when cameras are off or the target is out of range, and throws for
        /// any focus mode other than Auto or Manual.
        /// </summary>
        public bool getAutoFocus()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                {
                    FocusMode mode = ViscaDriver.getFocusMode(cam);
                    if (mode == FocusMode.Auto) return true;
                    else if (mode == FocusMode.Manual) return false;
                    else throw new Exception("Camera value for focus was equal to " + mode.ToString() + ". This is an unexpected valued and the camera may need to be rebooted to bring it into focus.");
                }
            }
            return true;
        }

        /// <summary>
        /// -1 stands for autofocus and 0..65535 for a manual focus value. Setting 1200 on a camera
        /// in Auto first switches it to Manual and then sends focus 1200. The mode is only changed
        /// when it differs, which avoids a redundant command.
        /// </summary>
        public int Focus
        {
            get
            {
                if (CamerasOn)
                {
                    int cam = _previewMode ? _cameraPreview : _cameraActive;
                    if (cam <= NumberofCameras)
                    {
                        FocusMode mode = ViscaDriver.getFocusMode(cam);
                        if (mode == FocusMode.Auto) return -1;
                        else if (mode == FocusMode.Manual) return ViscaDriver.getFocus(cam);
                        else throw new Exception("Camera value for focus was equal to " + mode.ToString() + ". This is an unexpected valued and the camera may need to be rebooted to bring it into focus.");
                    }
                }
                return -1;
            }
            set
            {
                if (CamerasOn)
                {
                    int cam = _previewMode ? _cameraPreview : _cameraActive;
                    if (cam <= NumberofCameras)
                    {
                        if (value < -1 || value > 65535) throw new Exception("Focus value must be between -1 and 65535 not " + value.ToString() + ".");
                        if (value == -1)
                        {
                            if (ViscaDriver.getFocusMode(cam) != FocusMode.Auto) ViscaDriver.setFocusMode(cam, FocusMode.Auto);
                        }
                        else
                        {
                            if (ViscaDriver.getFocusMode(cam) != FocusMode.Manual) ViscaDriver.setFocusMode(cam, FocusMode.Manual);
                            ViscaDriver.setFocus(cam, (ushort)value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as getAutoFocus, applied to exposure mode.
        /// </summary>
        public bool getAutoBrithness()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                {
                    AEMode mode = ViscaDriver.getExposureMode(cam);
                    switch (mode)
                    {
                        case AEMode.Auto: return true;
                        case AEMode.Manual: return false;
                    }
                    throw new Exception("Camera value for Exposure Mode was equal to " + mode.ToString() + ". This is an unexpected valued and the camera may need to be rebooted to bring it into proper exposure.");
                }
            }
            return true;
        }

        /// <summary>
        /// -1 stands for auto exposure. The setter accepts -1 or 1..52 and rejects 0, and it enters
        /// manual exposure through setManualmode before sending a value. For example, 20 on an Auto
        /// camera switches it to manual and then sets brightness 20.
        /// </summary>
        public int Brightness
        {
            get
            {
                if (CamerasOn)
                {
                    int cam = _previewMode ? _cameraPreview : _cameraActive;
                    if (cam <= NumberofCameras)
                    {
                        AEMode mode = ViscaDriver.getExposureMode(cam);
                        switch (mode)
                        {
                            case AEMode.Auto: return -1;
                            case AEMode.Manual: return ViscaDriver.getBrightness(cam);
                        }
                        throw new Exception("Camera value for Exposure Mode was equal to " + mode.ToString() + ". This is an unexpected valued and the camera may need to be rebooted to bring it into proper exposure.");
                    }
                }
                return -1;
            }
            set
            {
                if (CamerasOn)
                {
                    int cam = _previewMode ? _cameraPreview : _cameraActive;
                    if (cam <= NumberofCameras)
                    {
                        if (value == 0 || value < -1 || value > 52) throw new Exception("Brightness value must be between 0 and 52 not " + value.ToString() + ".");
                        if (value == -1)
                        {
                            if (ViscaDriver.getExposureMode(cam) != AEMode.Auto) ViscaDriver.setExposureMode(cam, AEMode.Auto);
                        }
                        else
                        {
                            if (ViscaDriver.getExposureMode(cam) != AEMode.Manual) ViscaDriver.setManualmode(cam);
                            ViscaDriver.setBrightness(cam, (ushort)value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whatever setManualmode returns when the camera was not yet manual, otherwise the
        /// current brightness, and -1 when cameras are off or the target is out of range.
        /// </summary>
        public int setManualMode()
        {
            if (CamerasOn)
            {
                int cam = _previewMode ? _cameraPreview : _cameraActive;
                if (cam <= NumberofCameras)
                {
                    if (ViscaDriver.getExposureMode(cam) != AEMode.Manual) return ViscaDriver.setManualmode(cam);
                    return ViscaDriver.getBrightness(cam);
                }
            }
            return -1;
        }

        /// <summary>
        /// Recalls the preset on the given camera, then takes it live: through SelectCamera when
        /// the switcher is on (except on ATEMTv, where the selection is left unchanged), or by
        /// setting _cameraActive directly when it is off.
        /// </summary>
        public void ChangeToPreset(int camera, int preset)
        {
            if (CamerasOn && camera <= NumberofCameras)
            {
                if (camera == (_previewMode ? _cameraPreview : _cameraActive))
                {
                    ViscaDriver.RecallPreset(camera, preset);
                }
                else
                {
                    ViscaDriver.RecallPreset(camera, preset);
                }
                if (SwitcherOn)
                {
                    if(_switcher != switcherType.ATEMTv) SelectCamera = camera;
                }
                else
                {
                    _cameraActive = camera;
                }
            }
        }

        /// <summary>
        /// Refuses to move the program camera while in preview mode. If the target is the camera
        /// already being controlled, it is adjusted in place through the Focus and Brightness
        /// properties. Otherwise the target is preset off-air (exposure, zoom, pan/tilt and focus,
        /// in an order that depends on the model) and then switched to. Focus and brightness use -1
        /// for auto.
        /// </summary>
        public void ChangePosition(int camera, int pan, int tilt, int zoom, int brightness, int focus)
        {
            if (CamerasOn && camera <= NumberofCameras)
            {
                if (_previewMode)
                {
                    if (_cameraActive == camera)
                    {
                        throw new Exception("You cannot change positions of the camera while it is on program out while in preview mode");
                    }
                }
                if (camera == (_previewMode ? _cameraPreview : _cameraActive))
                {
                    // Most models get focus before the move; the models listed in the later check
                    // get it after the move instead.
                    if (CameraType != CameraType.CM60 && CameraType != CameraType.VC_A50P && CameraType != CameraType.CM70 && CameraType != CameraType.VC_A70P && CameraType != CameraType.VC_TR40 && CameraType != CameraType.CM93 && CameraType != CameraType.SABER_X && CameraType != CameraType.SABER_IP20) Focus = focus;
                    // The property targets the current camera, which here equals camera.
                    Brightness = brightness;

                    // For these models, zoom is sent first, and pan/tilt is sent only when the
                    // current position differs from the target.
                    if (CameraType == CameraType.SRG || CameraType == CameraType.SRG360 || CameraType == CameraType.SRGX400 || CameraType == CameraType.CR_N300 || CameraType == CameraType.CR_N500)
                    {
                        ViscaDriver.setZoom(camera, (ushort)zoom);
                        var ptz = ViscaDriver.getPosition(camera);
                        if (ptz[0] != pan || ptz[1] != tilt)
                        {
                            ViscaDriver.PanTiltAbsChangeSpeed(camera, pan, tilt);
                        }
                    }
                    else
                    {
                        // Zooming in (current zoom below target) pans first and then zooms;
                        // zooming out zooms first. For example, current 1000 and target 4000 pans
                        // first.
                        if (ViscaDriver.getZoom(camera) < zoom)
                        {
                            ViscaDriver.PanTiltAbsChangeSpeed(camera, pan, tilt);
                            ViscaDriver.setZoom(camera, (ushort)zoom);
                        }
                        else
                        {
                            ViscaDriver.setZoom(camera, (ushort)zoom);
                            ViscaDriver.PanTiltAbsChangeSpeed(camera, pan, tilt);
                        }
                    }

                    if (CameraType == CameraType.CM60 || CameraType == CameraType.VC_A50P || CameraType == CameraType.CM70 || CameraType == CameraType.VC_A70P || CameraType == CameraType.VC_TR40 || CameraType == CameraType.CM93 || CameraType == CameraType.SABER_X || CameraType == CameraType.SABER_IP20) Focus = focus;
                }
                else
                {
                    // For this off-air group, focus and exposure are set directly on the driver,
                    // because the Focus and Brightness properties would act on the current camera.
                    if (CameraType == CameraType.SRG || CameraType == CameraType.SRG360 || CameraType == CameraType.SRGX400 || CameraType == CameraType.CR_N300 || CameraType == CameraType.CR_N500)
                    {
                        if(focus == -1)
                        {
                            ViscaDriver.setFocusMode(camera, FocusMode.Auto);

                        }
                        else
                        {
                            ViscaDriver.setFocusMode(camera, FocusMode.Manual);
                            ViscaDriver.setFocus(camera, (ushort)focus);

                        }

                        if (brightness == -1) ViscaDriver.setExposureMode(camera, AEMode.Auto);
                        else
                        {
                            ViscaDriver.setManualmode(camera);
                            ViscaDriver.setBrightness(camera, (ushort)brightness);
                        }

                        // CR-N models zoom fully out before a fast pan whenever pan or tilt must
                        // change, then zoom to the target.
                        if (CameraType == CameraType.CR_N300 || CameraType == CameraType.CR_N500)
                        {
                            var ptz = ViscaDriver.getPosition(camera);
                            if (ptz[0] != pan || ptz[1] != tilt)
                            {
                                ViscaDriver.setZoom(camera, 0);
                                ViscaDriver.PanTiltAbsFast(camera, pan, tilt);
                            }
                            ViscaDriver.setZoom(camera, (ushort)zoom);
                        }
                        else
                        {
                            ViscaDriver.setZoom(camera, (ushort)zoom);
                            ViscaDriver.PanTiltAbsFast(camera, pan, tilt);
                        }
                    }
                    else if (CameraType == CameraType.VC_A50P || CameraType == CameraType.VC_A70P || CameraType == CameraType.VC_TR40)
                    {
                        if (brightness == -1) ViscaDriver.setExposureMode(camera, AEMode.Auto);
                        else
                        {
                            ViscaDriver.setManualmode(camera);
                            ViscaDriver.setBrightness(camera, (ushort)brightness);
                        }

                        ViscaDriver.setZoom(camera, (ushort)zoom);
                        ViscaDriver.PanTiltAbsFast(camera, pan, tilt);
                        if (focus == -1)
                        {
                            ViscaDriver.setFocusMode(camera, FocusMode.Auto);

                        }
                        else
                        {
                            ViscaDriver.setFocusMode(camera, FocusMode.Manual);
                            ViscaDriver.setFocus(camera, (ushort)focus);

                        }
                    }
                    else
                    {
                        if (brightness == -1) ViscaDriver.setExposureMode(camera, AEMode.Auto);
                        else
                        {
                            ViscaDriver.setManualmode(camera);
                            ViscaDriver.setBrightness(camera, (ushort)brightness);
                        }
                        // Same zoom-in/zoom-out ordering as the live branch, but with the fast
                        // pan/tilt command.
                        if (ViscaDriver.getZoom(camera) < zoom)
                        {
                            ViscaDriver.PanTiltAbsFast(camera, pan, tilt);
                            ViscaDriver.setZoom(camera, (ushort)zoom);
                        }
                        else
                        {
                            ViscaDriver.setZoom(camera, (ushort)zoom);
                            ViscaDriver.PanTiltAbsFast(camera, pan, tilt);
                        }
                        if(focus == -1)
                        {
                            ViscaDriver.setFocusMode(camera, FocusMode.Auto);

                        }
                        else
                        {
                            ViscaDriver.setFocusMode(camera, FocusMode.Manual);
                            ViscaDriver.setFocus(camera, (ushort)focus);

                        }
                    }

                    // Panasonic cameras wait for the move to finish before the switch below.
                    if(CameraType == CameraType.AW_UEXX)
                    {
                        ViscaDriver.WaitForChange(camera);
                    }

                    if (SwitcherOn)
                    {
                        if (_switcher != switcherType.ATEMTv) SelectCamera = camera;
                    }
                    else
                    {
                        _cameraActive = camera;
                    }
                    // Brightness and Focus read _cameraActive outside preview mode, so camera is
                    // installed there briefly and the previous value restored afterwards; in
                    // preview mode they use _cameraPreview instead.
                    int tempCamActive = _cameraActive;
                    _cameraActive = camera;

                    // Only the models not listed here get brightness and focus applied again
                    // through the properties after the switch.
                    if (CameraType != CameraType.SRG && CameraType != CameraType.SRG360 && CameraType != CameraType.VC_A50P && CameraType != CameraType.VC_A70P && CameraType != CameraType.VC_TR40 && CameraType != CameraType.SRGX400 && CameraType != CameraType.CR_N300 && CameraType != CameraType.CR_N500 && CameraType != CameraType.CM70 && CameraType != CameraType.CM93 && CameraType != CameraType.SABER_X && CameraType != CameraType.SABER_IP20)
                    {
                        Brightness = brightness;
                        Focus = focus;
                    }
                    _cameraActive = tempCamActive;
                }
            }
        }

        /// <summary>
        /// Throws in preview mode and acts only on a real change of state; setting the current
        /// value again does nothing. With an ATEM-family switcher open, it cuts to black. Otherwise
        /// it saves the brightness, sets manual exposure with brightness 10 and maximum shutter on
        /// the program camera, and restores them later. When cameras are off or the program input
        /// is above the camera count, _isPrivate is left unchanged.
        /// </summary>
        public bool PrivateMode
        {
            get
            {
                return _isPrivate;
            }
            set
            {
                if (_previewMode) throw new Exception("Cannot set Privacy mode while when in preview mode");
                else
                {
                    if (CamerasOn && _cameraActive <= NumberofCameras)
                    {
                        if (value == true && _isPrivate == false)
                        {
                            if (SwitcherOn)
                            {
                                if (_switcher == switcherType.ATEMTv || _switcher == switcherType.ATEMTvHD || _switcher == switcherType.ATEMMini || _switcher == switcherType.ATEMConstellation || _switcher == switcherType.ATEM2ME)
                                {
                                    Switcher.SetBlack(true);
                                    _isPrivate = true;
                                    return;
                                }
                            }
                            // Reads through the Brightness property, so it stores -1 when the
                            // camera was on auto exposure.
                            PrivateSetting = Brightness;
                            ViscaDriver.setManualmode(_cameraActive);
                            Brightness = 10;
                            ViscaDriver.setShutterMax(_cameraActive);
                            _isPrivate = true;                            
                        }
                        else if (value == false && _isPrivate == true)
                        {
                            if (SwitcherOn)
                            {
                                if (_switcher == switcherType.ATEMTv || _switcher == switcherType.ATEMTvHD || _switcher == switcherType.ATEMMini || _switcher == switcherType.ATEMConstellation || _switcher == switcherType.ATEM2ME)
                                {
                                    Switcher.SetBlack(false);
                                    _isPrivate = false;
                                    return;
                                }
                            }
                            // Shutter is reset only when a manual brightness was saved; assigning
                            // -1 to Brightness afterwards returns the camera to auto exposure.
                            if (PrivateSetting != -1) ViscaDriver.setShutterMin(_cameraActive);
                            Brightness = PrivateSetting;
                            _isPrivate = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires an open switcher; the size comes from the switcher.
        /// </summary>
        public int VideoHeight
        {
            get { return Switcher.GetVideoHeight(); }
        }

        public int VideoWidth
        {
            get { return Switcher.GetVideoWidth(); }
        }

        /// <summary>
        /// Write-only; ignored when no switcher is open.
        /// </summary>
        public bool DSK1OnAir
        {
            set { if (Switcher != null) Switcher.DSK1OnAir = value; }
        }

        /// <summary>
        /// Always targets the program camera, whatever PreviewMode says.
        /// </summary>
        public void SetAutoTracking(bool on)
        {
            if (CamerasOn && _cameraActive <= NumberofCameras)
            {
                ViscaDriver.SetAutoTracking(_cameraActive, on);
            }
        }

        /// <summary>
        /// Passes the pixel bytes straight to the switcher, which must already be open.
        /// </summary>
        public void UploadMedia(byte[] rgbValues)
        {
            Switcher.UploadMedia(rgbValues);
        }
    }
}
