/*
 * Byte-backed list of camera inquiry codes. Only CamPowerInq is given a value (0), and each later
 * member counts up by one to CamRampCurveInq at 36, so inserting or reordering a member changes
 * the code of every member after it.
 */
using System.Security.Cryptography;
using HttpWebAdapters;

internal enum CameraInquiryCode : byte
{
    CamPowerInq = 0,
    CamZoomPosInq,
    CamFocusModeInq,
    CamFocusPosInq,
    CamWBModeInq,
    CamAEModeInq,
    CamShutterPosInq,
    CamIrisPosInq,
    CamGainPosInq,
    CamBackLightModeInq,
    CamMemoryInq,
    CamKeyLockInq,
    CamIDInq,
    CamIRReceiveModeInq,
    CamVideoSystemInq,
    CamWideConLensInq,
    CamPanTiltModeInq,
    CamPanTiltMaxSpdInq,
    CamPanTiltPosInq,
    CamDataScreenInq,
    CamAT_MDModeInq,
    CamATModeInq,
    CamATEntryInq,
    CamMDModeInq,
    CamATObjPosInq,
    CamMDObjPosInq,
    CamMDYLevelInq,
    CamMDHueLevelInq,
    CamMDSizeInq,
    CamMDDispTimeInq,
    CamMDRefModeInq,
    CamMDRefTimeInq,
    CamSetAddressB,
    CamGammaModeInq,
    CamBrightnessInq,
    CamBrightPosInq,
    CamRampCurveInq
}
