using System;
using Elrofen.Cameras;

/// <summary>
/// Interface containing all the methods to control robot cameras
/// </summary>
internal interface ICameraControl
{
    event CameraControl.LogHandler Log;

    /// <summary>
    /// In PanasonicCameras, closing discards the camera array, and InitCameras must run again
    /// before cameras are used.
    /// </summary>
    void CloseCameras();
    /// <summary>
    /// Returns how many cameras responded, which can be fewer than were configured.
    /// </summary>
    int InitCameras();
    CameraType CommunicationMode { get; set; }
    /// <summary>
    /// This property is read-only, so the count cannot be set here.
    /// </summary>
    int NumberofCams { get; }
    void setPower(int p0, bool p1, bool p2);
    void SetChangeCamSpeeds(int p0);
    void SetFastCamSpeeds(int p0);
    void SetSlowCamSpeeds(int p0);
    void setAllExposureMode(AEMode p0);
    void setAllAutoFocusMode();
    /// <summary>
    /// Returns Object, so callers must cast to the concrete camera type.
    /// </summary>
    Object Cam(int p0);
    Boolean WaitForCompletion { get; set; }
    byte ZoomSpeed { get; set; }
    bool BroadCast { get; set; }
    byte PanSpeed { get; set; }
    byte TiltSpeed { get; set; }
    Boolean getPower(int p0);
    AEMode getExposureMode(int p0);
    int getBrightness(int p0);
    void setBrightness(int p0, UInt16 p1);
    void setExposureMode(int p0, AEMode p1);
    int setManualmode(int p0);
    FocusMode getFocusMode(int p0);
    void setFocusMode(int p0, FocusMode p1);
    UInt16 getFocus(int p0);
    void setFocus(int p0, UInt16 p1);
    void FocusStop(int p0);
    void FocusNear(int p0);
    void FocusFar(int p0);
    bool getDataScreen(int p0);
    void setDataScreen(int p0, bool p1);
    UInt16 getZoom(int p0);
    UInt16 getGain(int p0);
    UInt16 getIris(int p0);
    UInt16 getBrightnessInqCM60(int p0);
    UInt16 getBrightnessInqSRG(int p0);
    UInt16 getRampCurveInqCanon(int p0);
    UInt16 getShutter(int p0);
    void setShutter(int p0, int p1);
    int[] getPosition(int p0);
    void setZoom(int p0, UInt16 p1);
    void setShutterMax(int p0);
    void setShutterMin(int p0);
    void setWBMode(int p0, CameraWhiteBalance p1);
    void setGammaMode(int p0, CameraGamma p1);
    void setMenuDisplayOFF(int p0);
    void setMenuDisplayON(int p0);
    void setMenuDisplaySelect(int p0);
    CameraGamma getGammaMode(int p0);
    /// <summary>
    /// The second argument is a byte.
    /// </summary>
    void CancelCommand(int p0, byte p1);
    void CancelAllCommands();
    void ZoomStop(int p0);
    void ZoomTele(int p0);
    void BrightnessUp(int p0);
    void BrightnessDown(int p0);
    void BrightnessReset(int p0);
    /// <summary>
    /// The overload with a byte adds a speed argument. Without it, no speed is passed.
    /// </summary>
    void ZoomTele(int p0, byte p1);
    void ZoomWide(int p0);
    void ZoomWide(int p0, byte p1);
    void ZoomWideFast(int p0);
    void ZoomTeleFast(int p0);
    /// <summary>
    /// Speeds are bytes here. The three-argument overload below passes no speed.
    /// </summary>
    void PanTiltAbs(int p0, int p1, int p2, byte p3, byte p4);
    void PanTiltAbsChangeSpeed(int p0, int p1, int p2);
    void PanTiltAbsFast(int p0, int p1, int p2);
    void PanTiltAbs(int p0, int p1, int p2);
    /// <summary>
    /// Like PanTiltAbs, this has an overload with byte speeds and one without.
    /// </summary>
    void PanTiltRel(int p0, int p1, int p2, byte p3, byte p4);
    void PanTiltRel(int p0, int p1, int p2);
    /// <summary>
    /// The two bytes are the speeds. The shorter overload takes only a direction.
    /// </summary>
    void Move(int p0, MoveDirection p1, byte p2, byte p3);
    void Move(int p0, MoveDirection p1);
    void MoveSlowly(int p0, MoveDirection p1);
    void MoveWithSpeed(int p0, MoveDirection p1, int p2);
    void MoveHome(int p0);
    void MoveReset(int p0);
    void MoveStop(int p0);
    void TargetTracking(int p0, Boolean p1);
    void TargetTrackingAutoExposure(int p0, Boolean p1);
    void TargetTrackingAutoZoom(int p0, Boolean p1);
    void DisplayTrackingFrame(int p0, Boolean p1);
    void TargetTrackingOffset(int p0, Boolean p1);
    void TargetTrackingChease(int p0, byte p1);
    void TargetStudyMode(int p0, byte p1);
    void TargetLostInfo(int p0);
    void MotionDetection(int p0, Boolean p1);
    void MotionDetectionFrame(int p0);
    void MotionDetectionDetect(int p0);
    void MotionDetectionLostInfo(int p0);
    void MotionAdjust(int p0, DetectingCondition p1, byte p2);
    void MotionRefreshMode(int p0, byte p1);
    void MotionRefreshTime(int p0, byte p1);
    void SetTallyGreen(int p0);
    void SetTallyRed(int p0);
    void SetTallyOff(int p0);
    void RecallPreset(int p0, int p1);
    void SetRampSharp(int p0);
    void SetAutoTracking(int p0, Boolean p1);
    void WaitForChange(int p0);
}
