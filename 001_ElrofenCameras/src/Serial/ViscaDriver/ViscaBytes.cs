/*
 * Builds the byte messages that the VISCA drivers send. Hex strings keyed by command or inquiry
 * become fresh byte arrays, and callers then write addresses, speeds and values into the zero
 * placeholders. Convert_Hex_Message is a thin front over the ViscaBytes extension methods, and it
 * also gives the two payload-type bytes of a VISCA over IP header. ViscaError names the error
 * codes found in replies, and ViscaTimeoutException marks a camera that did not answer.
 */
using System;
using System.Collections.Generic;

namespace Elrofen.Cameras.Serial
{
    /// <summary>
    /// Holds only the timeout exception, so other code names it
    /// IODriverHelper.ViscaTimeoutException.
    /// </summary>
    public static class IODriverHelper
    {
        /// <summary>
        /// Thrown when a camera does not answer within the connection's timeout.
        /// </summary>
        public class ViscaTimeoutException : TimeoutException
        {
            /// <summary>
            /// Only a message is taken; no inner exception or camera address is kept.
            /// </summary>
            public ViscaTimeoutException(string message) : base(message) { }
        }
    }
}

namespace Elrofen.Cameras.Serial.ViscaDriver
{
    /// <summary>
    /// VISCA error codes, carried in byte 2 of an error reply (y0 6z ee FF).
    /// </summary>
    public enum ViscaError : byte
    {
        /// <summary>
        /// A byte cast to ViscaError is accepted even for a code not listed here; such a value
        /// matches no named member and prints as its number.
        /// </summary>
        ErrSyntax = 0x02,
        ErrBufferFull = 0x03,
        ErrCanceled = 0x04,
        ErrNoSocket = 0x05,
        ErrNotExecutable = 0x41
    }

    internal static class VISCAUTIL
    {
        /// <summary>
        /// The set-address broadcast: the first camera takes address 1 and passes 2 on down the chain.
        /// </summary>
        public const string CamSetAddressB = "88 30 01 FF";

        /// <summary>
        /// "81 01 04 00 02 FF" or "8101040002FF" to its bytes.
        /// </summary>
        public static byte[] ConvertHexToBytes(string hex)
        {
            // Spaces are removed first, so spaced and packed strings both parse, and each
            // remaining pair of characters is one byte. "81 01 04 00 02 FF" packs to 12
            // characters, which gives 6 bytes; the first is Convert.ToByte("81", 16) = 0x81.
            hex = hex.Replace(" ", "");
            // Integer division drops the last character of an odd-length string. An empty string
            // yields an empty array, and a non-hex pair makes Convert.ToByte throw
            // FormatException.
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }

    internal static class Convert_Hex_Message
    {
        /// <summary>
        /// Both methods return a new array on every call, so a caller may change it without
        /// affecting the next message.
        /// </summary>
        public static byte[] getMessage(ViscaCommands cmd) { return cmd.ToByteArray(); }

        public static byte[] getInqMsg(CameraInquiryCode inq) { return inq.ToByteArray(); }

        /// <summary>
        /// The two payload-type bytes of the VISCA over IP header.
        /// </summary>
        public static byte[] getUDPViscaPayloadTypeBytes(ViscaPayloadType type)
        {
            // Each case returns a new two-byte array; VISCAInquiry, for example, gives 01 10.
            switch (type)
            {
                case ViscaPayloadType.VISCAInquiry: return new byte[] { 0x01, 0x10 };
                case ViscaPayloadType.VISCAReply: return new byte[] { 0x01, 0x11 };
                case ViscaPayloadType.VISCADeviceSettingsCommand: return new byte[] { 0x01, 0x20 };
                case ViscaPayloadType.VISCAControlCommand: return new byte[] { 0x02, 0x00 };
                case ViscaPayloadType.VISCAControlReply: return new byte[] { 0x02, 0x01 };
                // The default also catches any enum value outside the listed cases, so this method
                // never throws.
                default: return new byte[] { 0x01, 0x00 };
            }
        }
    }

    /// <summary>
    /// VISCA messages for camera address 1 (0x81 at [0]; the drivers put another address there).
    /// Zero bytes are the places the callers fill: speeds at [4]/[5], direct values from [4] or [6].
    /// </summary>
    internal static class ViscaBytes
    {
        /// <summary>
        /// Strings may repeat, but each key may appear only once. The initializer calls Add, so a
        /// repeated key throws while the class initializes, and every ViscaBytes call then fails
        /// with TypeInitializationException. CamDatascreenOn and CamMenuDisplayON share one string,
        /// as do CamBrightness and CamBrightnessSRG. Not every string follows the 0x81 layout:
        /// CamSetAddressB starts with 88 and CamCommandCancel is three bytes. The three absolute
        /// pan/tilt entries differ only in how many zero placeholder bytes follow 81 01 06 02, so
        /// their arrays differ in length.
        /// </summary>
        static readonly Dictionary<ViscaCommands, string> Commands = new Dictionary<ViscaCommands, string>
        {
            { ViscaCommands.CamPowerOn, "8101040002FF" }, { ViscaCommands.CamPowerOff, "8101040003FF" },
            { ViscaCommands.CamZoomStop, "8101040700FF" }, { ViscaCommands.CamZoomTeleV, "8101040720FF" },
            { ViscaCommands.CamZoomWideV, "8101040730FF" }, { ViscaCommands.CamZoomDirect, "8101044700000000FF" },
            { ViscaCommands.CamFocusStop, "8101040800FF" }, { ViscaCommands.CamFocusFar, "8101040802FF" },
            { ViscaCommands.CamFocusNear, "8101040803FF" }, { ViscaCommands.CamFocusVariableFar, "8101040820FF" },
            { ViscaCommands.CamFocusVariableNear, "8101040830FF" }, { ViscaCommands.CamFocusAutoOn, "8101043802FF" },
            { ViscaCommands.CamFocusManualOn, "8101043803FF" }, { ViscaCommands.CamFocusDirect, "8101044800000000FF" },
            { ViscaCommands.CamWBAuto, "8101043500FF" }, { ViscaCommands.CamWBIndoor, "8101043501FF" },
            { ViscaCommands.CamWBOutdoor, "8101043502FF" }, { ViscaCommands.CamWBOnePushM, "8101043503FF" },
            { ViscaCommands.CamWBOnePushT, "8101041005FF" }, { ViscaCommands.CamAEFullAuto, "8101043900FF" },
            { ViscaCommands.CamAEManual, "8101043903FF" }, { ViscaCommands.CamAEIris, "810104390BFF" },
            { ViscaCommands.CamBrightReset, "8101040D00FF" }, { ViscaCommands.CamBrightUp, "8101040D02FF" },
            { ViscaCommands.CamBrightDown, "8101040D03FF" }, { ViscaCommands.CamShutterDirect, "8101044A00000000FF" },
            { ViscaCommands.CamIrisDirect, "8101044B00000000FF" }, { ViscaCommands.CamGainDirect, "8101044C00000000FF" },
            { ViscaCommands.CamPresetRecall, "8101043F0200FF" }, { ViscaCommands.CamSetAddressB, VISCAUTIL.CamSetAddressB },
            { ViscaCommands.CamCommandCancel, "8120FF" }, { ViscaCommands.CamPTDUp, "8101060100000301FF" },
            { ViscaCommands.CamPTDDown, "8101060100000302FF" }, { ViscaCommands.CamPTDLeft, "8101060100000103FF" },
            { ViscaCommands.CamPTDRight, "8101060100000203FF" }, { ViscaCommands.CamPTDUpLeft, "8101060100000101FF" },
            { ViscaCommands.CamPTDUpRight, "8101060100000201FF" }, { ViscaCommands.CamPTDDownLeft, "8101060100000102FF" },
            { ViscaCommands.CamPTDDownRight, "8101060100000202FF" }, { ViscaCommands.CamPTDStop, "8101060100000303FF" },
            { ViscaCommands.CamPTDAbsPos, "8101060200000000000000000000FF" }, { ViscaCommands.CamPTDAbsPosBRC, "810106020000000000000000000000FF" },
            { ViscaCommands.CamPTDAbsPosSRG360, "81010602000000000000000000000000FF" }, { ViscaCommands.CamPTDRelPos, "8101060300000000000000000000FF" },
            { ViscaCommands.CamPTDHome, "81010604FF" }, { ViscaCommands.CamPTDReset, "81010605FF" },
            { ViscaCommands.CamDatascreenOn, "8101060602FF" }, { ViscaCommands.CamDatascreenOff, "8101060603FF" },
            { ViscaCommands.CamATModeOn, "8101070102FF" }, { ViscaCommands.CamATModeOff, "8101070103FF" },
            { ViscaCommands.CamATAEOn, "8101070202FF" }, { ViscaCommands.CamATAEOff, "8101070203FF" },
            { ViscaCommands.CamATAutoZoomOn, "8101070302FF" }, { ViscaCommands.CamATAutoZoomOff, "8101070303FF" },
            { ViscaCommands.CamATMDFrameDispOn, "8101070402FF" }, { ViscaCommands.CamATMDFrameDispOff, "8101070403FF" },
            { ViscaCommands.CamATOffsetOn, "8101070502FF" }, { ViscaCommands.CamATOffsetOff, "8101070503FF" },
            { ViscaCommands.CamATChase1, "8101070700FF" }, { ViscaCommands.CamATChase2, "8101070701FF" },
            { ViscaCommands.CamATChase3, "8101070702FF" }, { ViscaCommands.CamATEntry1, "8101071500FF" },
            { ViscaCommands.CamATEntry2, "8101071501FF" }, { ViscaCommands.CamATEntry3, "8101071502FF" },
            { ViscaCommands.CamATEntry4, "8101071503FF" }, { ViscaCommands.CamMDModeOn, "8101070802FF" },
            { ViscaCommands.CamMDModeOff, "8101070803FF" }, { ViscaCommands.CamMDFrame, "8101070C10FF" },
            { ViscaCommands.CamMDDetect, "8101070D10FF" }, { ViscaCommands.CamATLostInfo, "8101072020FF" },
            { ViscaCommands.CamMDLostInfo, "8101072120FF" }, { ViscaCommands.CamMDAdjustY, "810107090000FF" },
            { ViscaCommands.CamMDRef1, "8101071000FF" }, { ViscaCommands.CamMDRef2, "8101071001FF" },
            { ViscaCommands.CamMDRef3, "8101071002FF" }, { ViscaCommands.CamMDRefTime, "8101070B0200FF" },
            { ViscaCommands.CamGammaSTD3, "8101045B00FF" }, { ViscaCommands.CamGammaCINEMA1, "8101045B01FF" },
            { ViscaCommands.CamGammaSTD1, "8101045B02FF" }, { ViscaCommands.CamGammaSTD2, "8101045B03FF" },
            { ViscaCommands.CamGammaSTD4, "8101045B04FF" }, { ViscaCommands.CamGammaCINEMA2, "8101045B05FF" },
            { ViscaCommands.CamGammaCINEMA3, "8101045B06FF" }, { ViscaCommands.CamGammaCINEMA4, "8101045B07FF" },
            { ViscaCommands.CamMenuDisplayOFF, "8101060603FF" }, { ViscaCommands.CamMenuDisplayON, "8101060602FF" },
            { ViscaCommands.CamMenuDisplaySelect, "8101060610FF" }, { ViscaCommands.CamBrightness, "8101044D00000000FF" },
            { ViscaCommands.CamBrightnessSRG, "8101044D00000000FF" }, { ViscaCommands.CamTallyRed, "81017E010A0002FF" },
            { ViscaCommands.CamTallyGreen, "81017E010A0102FF" }, { ViscaCommands.CamTallyOff, "81017E010A0003FF" },
            { ViscaCommands.CamRampCurve, "81017E01670003FF" }, { ViscaCommands.CamAutoTrackingOn, "81017E044702FF" },
            { ViscaCommands.CamAutoTrackingOff, "81017E044703FF" }, { ViscaCommands.CamTallyAngekisRed, "81017E010A0102FF" },
            { ViscaCommands.CamTallyAngekisGreen, "81017E010A0202FF" }, { ViscaCommands.CamTallyAngekisOff, "81017E010A0003FF" },
        };

        /// <summary>
        /// The same rules apply as for Commands. CamBrightnessInq and CamBrightPosInq map to the
        /// same string, so they produce identical bytes.
        /// </summary>
        static readonly Dictionary<CameraInquiryCode, string> Inquiries = new Dictionary<CameraInquiryCode, string>
        {
            { CameraInquiryCode.CamPowerInq, "81090400FF" }, { CameraInquiryCode.CamZoomPosInq, "81090447FF" },
            { CameraInquiryCode.CamFocusModeInq, "81090438FF" }, { CameraInquiryCode.CamFocusPosInq, "81090448FF" },
            { CameraInquiryCode.CamAEModeInq, "81090439FF" }, { CameraInquiryCode.CamShutterPosInq, "8109044AFF" },
            { CameraInquiryCode.CamIrisPosInq, "8109044BFF" }, { CameraInquiryCode.CamGainPosInq, "8109044CFF" },
            { CameraInquiryCode.CamPanTiltPosInq, "81090612FF" }, { CameraInquiryCode.CamDataScreenInq, "81090606FF" },
            { CameraInquiryCode.CamGammaModeInq, "8109045BFF" }, { CameraInquiryCode.CamBrightnessInq, "8109044DFF" },
            { CameraInquiryCode.CamBrightPosInq, "8109044DFF" }, { CameraInquiryCode.CamRampCurveInq, "81097E0167FF" },
        };

        /// <summary>
        /// A fresh copy each call, since the callers write speeds, values and addresses into it.
        /// </summary>
        public static byte[] ToByteArray(this ViscaCommands cmd)
        {
            // A command missing from the table throws KeyNotFoundException here rather than
            // returning null. The string is parsed anew on each call, which makes the returned
            // array the caller's own to fill.
            return VISCAUTIL.ConvertHexToBytes(Commands[cmd]);
        }

        public static byte[] ToByteArray(this CameraInquiryCode inq)
        {
            // Inquiries are parsed the same way, and an inquiry code not in the table throws
            // KeyNotFoundException.
            return VISCAUTIL.ConvertHexToBytes(Inquiries[inq]);
        }
    }
}
