/*
 * Defines what a robot camera controller offers: opening and closing the whole set of cameras,
 * shared speed and mode properties, and per-camera queries and commands. Each per-camera call
 * takes a camera number that picks its target. Readings come back typed by the enums in this
 * namespace, such as AEMode, FocusMode and CameraGamma, and log text leaves through the Log event.
 */
using System;
using Elrofen.Cameras;

/// <summary>
/// Interface containing all the methods to control robot cameras
/// </summary>
internal interface ICameraControl
{
    /// <summary>
    /// Handlers receive a message string and a LogMessageType of Tx, Rx or RxError.
    /// </summary>
    event CameraControl.LogHandler Log;

    void CloseCameras();
    int InitCameras();
    /// <summary>
    /// The value is a CameraType member such as D70, SRG or CM93.
    /// </summary>
    CameraType CommunicationMode { get; set; }
    int NumberofCams { get; }
    void setPower(int camNum, bool power, bool wait);
    void SetChangeCamSpeeds(int value);
    void SetFastCamSpeeds(int value);
    void SetSlowCamSpeeds(int value);
    void setAllExposureMode(AEMode mode);
    void setAllAutoFocusMode();
    /// <summary>
    /// Returns Object, so callers must cast the result before use.
    /// </summary>
    Object Cam(int camNum);
    Boolean WaitForCompletion { get; set; }
    /// <summary>
    /// The speed properties are bytes, which limits them to 0–255; the per-call speed arguments of
    /// ZoomTele, ZoomWide, PanTiltAbs, PanTiltRel and Move are bytes too.
    /// </summary>
    byte ZoomSpeed { get; set; }
    bool BroadCast { get; set; }
    byte PanSpeed { get; set; }
    byte TiltSpeed { get; set; }
    Boolean getPower(int camNum);
    /// <summary>
    /// AEMode byte codes are Auto 0, Manual 3, Shutter 10, Iris 11, Bright 13 and None 255.
    /// </summary>
    AEMode getExposureMode(int camNum);
    int getBrightness(int camNum);
    void setBrightness(int camNum, UInt16 level);
    void setExposureMode(int camNum, AEMode mode);
    int setManualmode(int camNum);
    FocusMode getFocusMode(int camNum);
    void setFocusMode(int camNum, FocusMode mode);
    UInt16 getFocus(int camNum);
    void setFocus(int camNum, UInt16 level);
    void FocusStop(int camNum);
    void FocusNear(int camNum);
    void FocusFar(int camNum);
    bool getDataScreen(int camNum);
    void setDataScreen(int camNum, bool OSD);
    /// <summary>
    /// Zoom, gain and iris readings are UInt16 (0–65535), while getBrightness returns int.
    /// </summary>
    UInt16 getZoom(int camNum);
    UInt16 getGain(int camNum);
    UInt16 getIris(int camNum);
    UInt16 getBrightnessInqCM60(int camNum);
    UInt16 getBrightnessInqSRG(int camNum);
    UInt16 getRampCurveInqCanon(int camNum);
    UInt16 getShutter(int camNum);
    void setShutter(int camNum, int shutter);
    int[] getPosition(int camNum);
    void setZoom(int camNum, UInt16 level);
    void setShutterMax(int camNum);
    void setShutterMin(int camNum);
    void setWBMode(int camNum, CameraWhiteBalance mode);
    void setGammaMode(int camNum, CameraGamma mode);
    void setMenuDisplayOFF(int camNum);
    void setMenuDisplayON(int camNum);
    void setMenuDisplaySelect(int camNum);
    CameraGamma getGammaMode(int camNum);
    void CancelCommand(int camNum, byte socknumber);
    void CancelAllCommands();
    void ZoomStop(int camNum);
    void ZoomTele(int camNum);
    void BrightnessUp(int camNum);
    void BrightnessDown(int camNum);
    void BrightnessReset(int camNum);
    void ZoomTele(int camNum, byte speed);
    void ZoomWide(int camNum);
    void ZoomWide(int camNum, byte speed);
    void ZoomWideFast(int camNum);
    void ZoomTeleFast(int camNum);
    /// <summary>
    /// Overloads without speed bytes, including the ChangeSpeed and Fast forms, leave the rate to
    /// the implementation.
    /// </summary>
    void PanTiltAbs(int camNum, int panVal, int tiltVal, byte panSpeed, byte tiltSpeed);
    void PanTiltAbsChangeSpeed(int camNum, int panVal, int tiltVal);
    void PanTiltAbsFast(int camNum, int panVal, int tiltVal);
    void PanTiltAbs(int camNum, int panVal, int tiltVal);
    void PanTiltRel(int camNum, int panVal, int tiltVal, byte panSpeed, byte tiltSpeed);
    void PanTiltRel(int camNum, int panVal, int tiltVal);
    void Move(int camNum, MoveDirection dir, byte panSpeed, byte tiltSpeed);
    void Move(int camNum, MoveDirection dir);
    void MoveSlowly(int camNum, MoveDirection dir);
    /// <summary>
    /// MoveWithSpeed takes one int speed, unlike Move's separate pan and tilt bytes.
    /// </summary>
    void MoveWithSpeed(int camNum, MoveDirection dir, int speed);
    void MoveHome(int camNum);
    void MoveReset(int camNum);
    void MoveStop(int camNum);
    void TargetTracking(int camNum, Boolean enable);
    void TargetTrackingAutoExposure(int camNum, Boolean enable);
    void TargetTrackingAutoZoom(int camNum, Boolean enable);
    void DisplayTrackingFrame(int camNum, Boolean enable);
    void TargetTrackingOffset(int camNum, Boolean enable);
    void TargetTrackingChease(int camNum, byte mode);
    void TargetStudyMode(int camNum, byte mode);
    void TargetLostInfo(int camNum);
    void MotionDetection(int camNum, Boolean enable);
    void MotionDetectionFrame(int camNum);
    void MotionDetectionDetect(int camNum);
    void MotionDetectionLostInfo(int camNum);
    /// <summary>
    /// DetectingCondition is Ylevel 0, HueLevel 1, Size 2 or DisplayTime 3.
    /// </summary>
    void MotionAdjust(int camNum, DetectingCondition dc, byte condition);
    void MotionRefreshMode(int camNum, byte mode);
    void MotionRefreshTime(int camNum, byte time);
    void SetTallyGreen(int camNum);
    void SetTallyRed(int camNum);
    void SetTallyOff(int camNum);
    void RecallPreset(int camNum, int preset);
    void SetRampSharp(int camNum);
    void SetAutoTracking(int camNum, Boolean on);
    void WaitForChange(int camNum);
}
