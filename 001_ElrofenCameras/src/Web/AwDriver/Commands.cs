/*
 * Turns an AW command or inquiry name into the string array the sender uses. getMessage and
 * getInqMsg look the name up in one of two fixed tables and pass its text to message. message puts
 * the res value and the echo text in front of the parameters. The tables are read only, so every
 * call builds a new array from the same defaults.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elrofen.Cameras.Web.AwDriver
{
    /// <summary>
    /// AW commands and inquiries as {cmd, res, echo, params...}: cmd goes to "?cmd=" with the params
    /// written straight after it, res to "&amp;res=", and echo is the command text the camera repeats
    /// in its confirmation on the listener port. The callers overwrite the params (speeds are
    /// two-digit decimal, 50 = stop; positions hex).
    /// </summary>
    internal static class Commands
    {
        /// <summary>
        /// Element 0 is the command text and any later elements are its default parameters; entries
        /// of one element carry a complete command and get no parameters. In the %23PTS rows the
        /// first parameter is the left/right speed and the second the up/down one, each with 50 as
        /// stop: Left is 01,50 and UpRight 99,99. CamZoomTeleV and CamZoomWideV have identical
        /// entries, as do CamFocusFar and CamFocusNear, so the default array alone does not tell
        /// them apart.
        /// </summary>
        static readonly Dictionary<AwCommands, string[]> commands = new Dictionary<AwCommands, string[]>
        {
            { AwCommands.CamPowerOn, new[] { "%23O1" } }, { AwCommands.CamPowerOff, new[] { "%23O0" } },
            { AwCommands.CamZoomStop, new[] { "%23Z50" } }, { AwCommands.CamZoomTeleV, new[] { "%23Z", "50" } },
            { AwCommands.CamZoomWideV, new[] { "%23Z", "50" } }, { AwCommands.CamZoomDirect, new[] { "%23AXZ", "555" } },
            { AwCommands.CamFocusStop, new[] { "%23F50" } }, { AwCommands.CamFocusFar, new[] { "%23F", "50" } },
            { AwCommands.CamFocusNear, new[] { "%23F", "50" } }, { AwCommands.CamFocusDirect, new[] { "%23AXF", "555" } },
            { AwCommands.CamFocusAutoOn, new[] { "%23D11" } }, { AwCommands.CamFocusManualOn, new[] { "%23D10" } },
            { AwCommands.CamWBAuto, new[] { "OAW:0" } }, { AwCommands.CamWBOnePushM, new[] { "OAW:1" } },
            { AwCommands.CamWBOnePushT, new[] { "OAW:2" } }, { AwCommands.CamWBIndoor, new[] { "OAW:4" } },
            { AwCommands.CamWBOutdoor, new[] { "OAW:5" } },
            { AwCommands.CamAEIris, new[] { "%23D", "30" } }, { AwCommands.CamIrisDirect, new[] { "%23I", "00" } },
            { AwCommands.CamGainDirect, new[] { "OGU:", "08" } }, { AwCommands.CamShutterDirect, new[] { "OSH:", "0" } },
            { AwCommands.CamBrightUp, new[] { "%23I", "60" } }, { AwCommands.CamBrightDown, new[] { "%23I", "40" } },
            { AwCommands.CamBrightReset, new[] { "%23I", "50" } },
            { AwCommands.CamPresetRecall, new[] { "%23R", "00" } },
            { AwCommands.CamPTDUp, new[] { "%23PTS", "50", "99" } }, { AwCommands.CamPTDDown, new[] { "%23PTS", "50", "01" } },
            { AwCommands.CamPTDLeft, new[] { "%23PTS", "01", "50" } }, { AwCommands.CamPTDRight, new[] { "%23PTS", "99", "50" } },
            { AwCommands.CamPTDUpLeft, new[] { "%23PTS", "01", "99" } }, { AwCommands.CamPTDUpRight, new[] { "%23PTS", "99", "99" } },
            { AwCommands.CamPTDDownLeft, new[] { "%23PTS", "01", "01" } }, { AwCommands.CamPTDDownRight, new[] { "%23PTS", "99", "01" } },
            { AwCommands.CamPTDStop, new[] { "%23PTS", "50", "50" } },
            { AwCommands.CamPTDAbsPos, new[] { "%23APS", "8000", "8000", "1D", "2" } },
            { AwCommands.CamPTDHome, new[] { "%23APC80008000" } }, { AwCommands.CamPTDReset, new[] { "%23APC80008000" } },
            { AwCommands.CamATAEOn, new[] { "OTA:1" } }, { AwCommands.CamATAEOff, new[] { "OTA:0" } },
            { AwCommands.CamATAutoZoomOn, new[] { "OTZ:1" } }, { AwCommands.CamATAutoZoomOff, new[] { "OTZ:0" } },
            { AwCommands.CamGammaSTD3, new[] { "OGA:0" } }, { AwCommands.CamGammaCINEMA1, new[] { "OGA:1" } },
            { AwCommands.CamGammaSTD1, new[] { "OGA:2" } }, { AwCommands.CamGammaSTD2, new[] { "OGA:3" } },
            { AwCommands.CamGammaSTD4, new[] { "OGA:4" } }, { AwCommands.CamGammaCINEMA2, new[] { "OGA:5" } },
            { AwCommands.CamGammaCINEMA3, new[] { "OGA:6" } }, { AwCommands.CamGammaCINEMA4, new[] { "OGA:7" } },
            { AwCommands.CamMenuDisplayOFF, new[] { "DUS:0" } }, { AwCommands.CamMenuDisplayON, new[] { "DUS:1" } },
            { AwCommands.CamMenuDisplaySelect, new[] { "DIT:1" } },
            { AwCommands.CamTallyRed, new[] { "TLR:1" } }, { AwCommands.CamTallyGreen, new[] { "TLG:1" } },
            { AwCommands.CamTallyOff, new[] { "TLR:0" } },
        };

        /// <summary>
        /// Inquiries are bare command texts with no parameters.
        /// </summary>
        static readonly Dictionary<CameraInquiryCodeExtended, string> inquiries = new Dictionary<CameraInquiryCodeExtended, string>
        {
            { CameraInquiryCodeExtended.CamPowerInq, "%23O" }, { CameraInquiryCodeExtended.CamZoomPosInq, "%23GZ" },
            { CameraInquiryCodeExtended.CamFocusModeInq, "%23D1" }, { CameraInquiryCodeExtended.CamFocusPosInq, "%23GF" },
            { CameraInquiryCodeExtended.CamIrisModeInq, "%23D3" }, { CameraInquiryCodeExtended.CamIrisPosInq, "%23GI" },
            { CameraInquiryCodeExtended.CamGainPosInq, "QGU" }, { CameraInquiryCodeExtended.CamShutterPosInq, "QSH" },
            { CameraInquiryCodeExtended.CamPanTiltPosInq, "%23APC" }, { CameraInquiryCodeExtended.CamGammaModeInq, "QGA" },
            { CameraInquiryCodeExtended.CamRampCurveInq, "QRC" },
        };

        /// <summary>
        /// The res slot is always "1", and the echo is cmd with every "%23" (the URL encoding of
        /// '#') removed.
        /// </summary>
        static string[] message(string cmd, IEnumerable<string> param)
        {
            // Example: CamPTDUp gives {"%23PTS", "1", "PTS", "50", "99"}.
            return new[] { cmd, "1", cmd.Replace("%23", "") }.Concat(param).ToArray();
        }

        public static string[] getMessage(AwCommands cmd)
        {
            // A command missing from the table throws KeyNotFoundException from the dictionary
            // indexer.
            string[] c = commands[cmd];
            // Skip(1) hands on the defaults after the command text as the parameters.
            return message(c[0], c.Skip(1));
        }

        public static string[] getInqMsg(CameraInquiryCodeExtended inq)
        {
            // An inquiry gets no parameters, so CamPowerInq gives {"%23O", "1", "O"}.
            return message(inquiries[inq], new string[0]);
        }
    }
}
