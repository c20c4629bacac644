/*
 * Holds English strings for the layout editor and preset screens as public string fields of one
 * class, each initialised to its default text. The fields cover layout file actions, editing
 * tools, dialog prompts, preset and speaker types, colour names, microphone ID mapping and the two
 * saved camera views A and B. Being mutable instance fields, each instance starts with these
 * defaults and its values can be overwritten by any holder.
 */
namespace LanguageCore
{
	public class LayoutTranslation
	{
        public string Shot = "Shot";
        public string Cam = "Cam";
        public string Layout = "Layout";
        public string Presets = "Presets";
        public string Tool = "Tool";
        public string Open = "Open";
        public string Save = "Save";
        /// <summary>
        /// CamTranslation also has ZoomOut, ZoomIn, Cam, OK and Cancel texts with the same
        /// defaults, but as separate fields, so changing one class does not change the other.
        /// </summary>
        public string ZoomOut = "Zoom out";
        public string ZoomIn = "Zoom in";
        public string SnapToGrid = "Snap to grid";
        public string EditProps = "Edit properties";
        public string Activate = "Activate";
        public string Zoom = "Zoom";
        public string Select = "Select";
        public string Pan = "Pan";
        public string Add = "Add";
        public string Move = "Move";
        public string Delete = "Delete";
        public string Edit = "Edit";
        public string EditCaption = "Edit caption";
        /// <summary>
        /// The text names both caption and profile, although the field name mentions only the
        /// caption.
        /// </summary>
        public string ClearCaption = "Clear caption/profile";
        public string ChangePreset = "Change preset type";
        public string SaveLayoutQuestion = "Current room has changed, would you like to save it?";
        public string UnsavedChanges = "Unsaved Changes";
        public string EditLayout = "Edit Layout";
        public string layoutName = "Layout Name";
        public string totalPresets = "Total Preset Positions";
        public string totalCameras = "Total Cameras";
        public string layoutBackground = "Layout Background";
        public string browse = "Browse";
        public string wideshotpreset = "Wideshot Preset";
        public string chairmanPreset = "Chairman Preset";
        public string openImage = "Open background image";
        public string graphicFiles = "Graphic files";
        public string fileNotFound = "Layout picture file not found";
        public string cannotCopyRoom = "Error: Cannot copy room";
        public string graphicNotFound = "Error: The layout graphic file could not be found";
        public string AddNewLayout = "New Layout";
        public string AddExistingLayout = "Copy Layout";
        public string UseSameCap = "Use same captions";
        public string Cancel = "Cancel";
        public string OK = "OK";
        public string radSpeakerProfileType = "Speaker profile";
        public string radCustomCaptionType = "Custom caption";
        public string DeleteLayout = "Delete Layout";
        public string AreyouSureDelete = "Are you sure you want to delete this layout?";
        public string nameNotEmpty = "The layout name must not be empty";
        public string nameInUse = "The layout name is already in use";
        /// <summary>
        /// Only the field names are upper-case; the preset type values themselves are in normal
        /// title case.
        /// </summary>
        public string CHAIRPERSON = "Chairperson";
        public string MAYOR = "Mayor";
        public string MEMBEROFPUBLIC = "Member of the Public";
        public string DOOR = "Door";
        public string PODIUM = "Podium";
        public string PRESENTATION = "Presentation";
        public string GALLERY = "Gallery";
        public string PANELMEMBER = "Panel Member";
        public string RESULTBOARD = "Result Board";
        public string wideAngleText = "Wide Angle Camera Shot";
        public string officer = "Officer";
        /// <summary>
        /// The colour names start lower-case in the field names and are capitalised in the values.
        /// </summary>
        public string blue = "Blue";
        public string red = "Red";
        public string green = "Green";
        public string purple = "Purple";
        public string yellow = "Yellow";
        public string black = "Black";
        public string white = "White";
        public string speakers = "Speakers";
        public string bestShot = "Always use best shot";
        public string layoutID = "ID on layout";
        public string mappingText = "Microphone ID Mapping";
        public string MicID = "Microphone ID";
        public string editMappingtable = "Edit the mapping table";
        public string profPicture = "Profile Picture";
        public string showCaptions = "Show captions";
        public string defaultPresetSize = "Default Preset Size";
        public string JustInTimeSlides = "Just in time slides";
        /// <summary>
        /// The field names do not match the text: saveCurrentCameraPosition holds Save as View A
        /// and saveCurrentCameraPosition2 holds Save as View B, so search by value when looking for
        /// the View B label.
        /// </summary>
        public string saveCurrentCameraPosition = "Save as View A";
        public string moveCamera = "Move Camera Without Switching";
        public string micMapGlobal = "Global map"; 
        public string micMapLayout = "Layout map"; 
        public string View = "View"; 
        /// <summary>
        /// This reads Not set with a lower-case s, unlike CamTranslation.notSet, which reads Not
        /// Set.
        /// </summary>
        public string notSet = "Not set"; 
        public string saveCurrentCameraPosition2 = "Save as View B"; 
        public string cutToviewA = "Cut to View A"; 
        public string cutToviewB = "Cut to View B"; 
        public string addPreset = "Add Preset"; 
        /// <summary>
        /// One label covers clearing both views, pairing with cutToviewA and cutToviewB above.
        /// </summary>
        public string ClearCameras = "Clear View A and View B"; 
        public string ShowMicIds = "Show ID numbers in activate mode"; 
        /// <summary>
        /// The parenthesised word is part of this one value, not a separate field.
        /// </summary>
        public string dropshadowperf = "Drop shadow (performance)"; 
        public string noChange = "No change"; 
        public string MikeAuto = "Microphone Automation"; 
	}
}
