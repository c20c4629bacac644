/*
 * Holds English camera-control interface strings as public string fields of one class, each
 * initialised to its default text. The fields are plain instance fields, not constants or
 * read-only, so every new instance starts with these defaults and any holder of an instance can
 * overwrite a value.
 */
namespace LanguageCore
{
	public class CamTranslation
	{   
        /// <summary>
        /// Field names sometimes differ from their text, as with lblbSavePosition or gbxBright.
        /// Renaming a field changes every reference to it, while editing a value changes only the
        /// string.
        /// </summary>
        public string  CamControl = "Camera Control";
        public string Preview = "PREVIEW";
        public string gbxCamInput = "Camera Input";
        public string gbxZoom = "Zoom";
        public string lblbSavePosition = "Save Position";
        public string More = "More";
        public string Less = "Less";
        public string gbxBright = "Brightness";
        public string gbxFocus = "Focus";
        public string Auto = "Auto";
        public string Manual = "Manual";
        public string lblPrivacy = "Privacy";
        public string lblbSave2 = "Save 2nd Shot";
        public string CamInUse = "Camera already in use in live mode";
        public string ErrorVidSwitcher = "Video Switcher error";
        public string ZoomIn = "Zoom in";
        public string ZoomOut = "Zoom out";
        public string properties = "Properties";
        public string cam = "Cam";
        public string camProperties = "Cameras properties";
        public string ok = "OK";
        public string cancel = "Cancel";
        public string lblZoomspeed = "Zoom Speed";
        public string lblSlowSpeed = "Slow move speed";
        public string lblFastSpeed = "Fast move speed";
        public string lblChangePosSpeed = "Speed while changing position on same camera";
        public string panTilt = "Pan/Tilt";
        public string advancedOptions = "Advanced options";
        public string shot1 = "Shot 1";
        public string shot2 = "Shot 2";
        public string fadeToBlack = "Fade To Black";
        /// <summary>
        /// These two strings differ only in primary versus secondary, so keep their wording
        /// parallel when editing either.
        /// </summary>
        public string dragButtonOntoSeatToSavePrimaryShot = "Drag this button onto a seat to save a primary shot";
        public string dragButtonOntoSeatToSaveSecondaryShot = "Drag this button onto a seat to save a secondary shot";
        public string checkBoxFreeJoystick = "Free joystick movement";
        public string view = "View";
        public string selectCamera = "Select Camera";
        public string cameraControls = "Camera Controls";
        public string setView = "Set View";
        public string set = "Set";
        /// <summary>
        /// This reads Not Set with a capital S, whereas LayoutTranslation.notSet reads Not set; the
        /// two classes keep separate copies.
        /// </summary>
        public string notSet = "Not Set";
        public string noControl = "This is a static input, no controls available";
        public string dragSave = "Drag onto preset in the layout to save view";
        public string edited = "Edited";
        public string groupBoxEditMode = "Camera controls not available in Layout edit mode";
        public string btnSwitchActivateOn = "Switch to Activate mode";
        public string resetCameras = "Reset cameras";
	}
}
