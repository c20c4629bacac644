namespace Elrofen.Cameras
{
    /// <summary>
    /// Possible values for the focus mode
    /// </summary>
    public enum FocusMode : byte
    {
        /// <summary>
        /// Values are explicit and byte-sized. None uses 255 so it cannot be confused with a mode
        /// value.
        /// </summary>
        Auto = (byte)2,
        Manual = (byte)3,
        None = (byte)255
    }

    /// <summary>
    /// Possible values for the exposure mode
    /// </summary>
    public enum AEMode : byte
    {
        /// <summary>
        /// The values are not contiguous (0, 3, 10, 11, 13, 255), so casting an arbitrary byte can
        /// give an undefined member.
        /// </summary>
        Auto = (byte)0,
        Manual = (byte)3,
        Shutter = (byte)10,
        Iris = (byte)11,
        Bright = (byte)13,
        None = (byte)255
    }

    /// <summary>
    /// Possible values for the camera type
    /// </summary>
    public enum CameraType
    {
        /// <summary>
        /// There are no explicit values, so D30 = 0 and the order sets every number. Append new
        /// types at the end.
        /// </summary>
        D30,
        D70,
        D100,
        H100,        
        BRCH900,
        BRCX1000,
        SRG,
        SRG360,
        CM60,
        VC_A50P,
        CM70,
        VC_A70P,        
        CR_N500,
        SRGX400,
        CR_N300,
        VC_TR40,
        AW_UEXX,
        /// <summary>
        /// Bosch CAMERA CM93
        /// </summary>
        CM93,
        /// <summary>
        /// Bosch CAMERA CFP7550-8
        /// </summary>
        SABER_X,
        SABER_IP20
    }

    /// <summary>
    /// Possible values for the White Balance mode
    /// </summary>
    public enum CameraWhiteBalance
    {        
        /// <summary>
        /// Explicit values run from 0 to 4.
        /// </summary>
        CamWBAuto = 0,
        CamWBIndoor = 1,
        CamWBOutdoor = 2,
        CamWBOnePushM = 3,
        CamWBOnePushT = 4,        
    }

    /// <summary>
    /// Possible due to the camera framerate value for the gamma mode
    /// </summary>
    public enum CameraGamma
    {
        /// <summary>
        /// SD60i/SD50i only
        /// </summary>
        CamGammaSTD3 = 0,
        /// <summary>
        /// SD60i/SD50i only
        /// </summary>
        CamGammaCINEMA1,
        /// <summary>
        /// SD50p/HD50p only
        /// </summary>
        CamGammaSTD1,
        /// <summary>
        /// SD50p/HD50p only
        /// </summary>
        CamGammaSTD2,
        /// <summary>
        /// SD50p/HD50p only
        /// </summary>
        CamGammaSTD4,
        /// <summary>
        /// SD50p/HD50p only
        /// </summary>
        CamGammaCINEMA2,
        /// <summary>
        /// SD50p/HD50p only
        /// </summary>
        CamGammaCINEMA3,
        /// <summary>
        /// SD50p/HD50p only
        /// </summary>
        CamGammaCINEMA4,
    }

    /// <summary>
    /// Possible values for the detecting condition
    /// </summary>
    public enum DetectingCondition : byte
    {
        /// <summary>
        /// Implicit values run from 0 to 3. This is the condition argument of MotionAdjust.
        /// </summary>
        Ylevel = 0,
        HueLevel,
        Size,
        DisplayTime
    }


    /// <summary>
    /// the camera message type
    /// </summary>
    public enum LogMessageType
    {
        /// <summary>
        /// PanasonicCameras also logs command results as Rx, not only replies.
        /// </summary>
        Tx = 1,
        Rx = 2,
        RxError = 3,        
    }

}
