/*
 * Holds the program's interface text in public static fields that start with English defaults, and
 * swaps them for localized text from embedded resources. InitializeService must run first: it
 * records the culture name, sets the calling thread's UI culture, builds the ResourceManager, and
 * then reads each key through getString into its field. It also fills two shared objects, one for
 * the layout screens and one for camera control. Some of their members come from new lookups and
 * some are copied from fields loaded earlier, so the order of assignments matters. getString and
 * Flag read the shared ResourceManager under one lock, and each returns null instead of throwing
 * when a lookup fails. getString also rewrites three brand words in every string it returns.
 */
using System;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Drawing;

using System.Diagnostics;

namespace LanguageCore
{
    /// <summary>
    /// Every member is static, so the process has one set of interface text shared by all threads.
    /// Calling InitializeService again with another culture replaces that text for every reader at
    /// once.
    /// </summary>
    public class Trsl
    {
        //current culture                
    	public static string culture = "en-GB";	            
        
        
        //All the translated text

        //Show copyright window
        public static string copyright = "This program is protected by national and international copyright " +
                                         "laws as described in the readme.txt file. Copyright © Public-i Ltd [2008]." +
                                        " All rights reserved.";
        //Show loading splash screen
        public static string loadSettingsFile = "Loading settings file";
        /// <summary>
        /// Like most fields here, these are reloaded in InitializeService from a resource key
        /// spelled exactly as the field name. A field keeps its English default only where
        /// InitializeService never assigns it.
        /// </summary>
        public static string loadLayoutsFile = "Loading layouts";
        public static string loadWebcastingForm = "Loading preview form";
        public static string loadMikeAutomation = "Loading microphone automation";
        public static string loadCameras = "Loading cameras";

        /// <summary>
        /// Besides being loaded for its own use, this value is copied upper-cased into the camera
        /// translation object. That copy is skipped when the lookup returned null.
        /// </summary>
        public static string Preview = "Preview";
        public static string Program = "Program";

        public static string ErrorCode = "Error Code";
        public static string password = "Password";
        public static string ok = "OK";
        public static string Cancel = "Cancel";
        public static string Features = "Features";
        public static string ServerAddress = "Server Address";
        public static string CapDevices = "Capture Devices";
        public static string CamDevices = "Camera Devices";
        public static string CamType = "Camera type";
        public static string SerialPort = "Serial port";
        /// <summary>
        /// The default text is identical to the key name, so until InitializeService runs the
        /// interface shows the word exactly as written here.
        /// </summary>
        public static string SwitchType = "SwitchType";
        public static string VideoSwitcher = "Video Switcher";
        public static string Cameras = "Cameras";
        public static string MikeAuto = "Microphone Automation";
        public static string MikeType = "Microphone type";
        public static string Port = "Port";
        public static string Video = "Video";
        public static string VideoCap = "Video capture";
        public static string Device = "Device";
        public static string CamTimeout = "Camera Timeout (milliseconds)";
        public static string PreviewDevice = "Preview device";

        //Window menustrip
        public static string toolStripMenuItemFile = "File";
        public static string exitToolStripMenuItem = "Exit";
        public static string layoutToolStripMenuItem = "Layout";
        public static string newLToolStripMenuItem = "New";
        public static string CopyLToolStripMenuItem = "Copy";
        public static string deleteToolStripMenuItem = "Delete";
        public static string settingsToolStripMenuItem = "Settings";
        public static string generalToolStripMenuItem = "General";
        public static string saveWkSpaceStripMenuItem = "Save";
        public static string cameraToolStripMenuItem = "Camera Control";
        public static string vidLiveToolStripMenuItem = "Video Live";
        public static string vidPreviewToolStripMenuItem = "Video Preview";
        public static string supportToolStripMenuItem = "Support";
        public static string helpToolStripMenuItem = "Help";
        public static string contentsToolStripMenuItem = "Contents";
        public static string aboutRensalixElrofenToolStripMenuItem = "About Connect Elrofen";


        //Layout Overlay toolstrip leave this for LayoutTranslation class
        public static string radActivate = "Activate";
        /// <summary>
        /// The six rad* values are later copied into _layoutTrsl as Activate, Move, Select, Zoom,
        /// Pan and Add, and radZoom also becomes the camera zoom group box text. Those objects
        /// therefore share these translations instead of having keys of their own.
        /// </summary>
        public static string radMove = "Move";
        public static string radSelect = "Select";
        public static string radZoom = "Zoom";
        public static string radAddPreset = "Add presets";
        public static string radPan = "Pan";

        public static string toolStripLayout = "Layout Tools";
        public static string leadDev = "Lead Developer";
        public static string switchOffCam = "Switch off when closing";
        public static string bestShot = "Always use best shot";
        public static string Vote = "Vote";
        public static string UserName = "User Name";
        public static string Properties = "Properties";
        public static string ATEMCutTransition = "Cut Transition";
        
        public static string LauchStartup = "LauchStartup";

        public static string FullScreen = "FullScreen";

        public static string labelAppLang = "Application/Audio language";

        public static string VoteAuto = "Vote Automation";


        public static string currentCaption = "Current Caption";

        //license display (helpform)
        public static string validUntil = "Your license file is valid until {0}";
        public static string licenseError = "License validation error";
        public static string strlblLicenseModulesTxt = "License Modules:";
        public static string strlblLicenseLocation = "License Location";
        public static string strbtnChangeLicense = "Change License...";
        public static string strlblNoLicense = "No valid license file found for this application.";
        public static string strexpanderNetwork = "Other Devices";
        public static string strbtnBrowse = "Browse License...";
        public static string noteMacAdress = "Note: when you request a license file, you will be asked for a MAC-address." +
                                            "Please provide the following value: {0}";
        /// <summary>
        /// Composite format string with two placeholders, {0} for the licensed count and {1} for
        /// the detected count. For example, 2 and 3 produce "valid for 2 cameras, 3 cameras
        /// detected". A translated resource must keep both placeholders.
        /// </summary>
        public static string numberCameras = "Your license is only valid for {0} cameras, {1} cameras detected";

        public static string License = "License";

        public static string StreamRecord = "Record/Stream";

        public static string txtRecStream = "Record and stream";

        public static string txtEngage = "Engage with audiences, both live and on-demand through a dedicated microsite and player.";

        public static string txtManagePromote = "Manage and promote";

        public static string txtSimpleAdmin = "Using a simple but feature rich admin system, manage and promote all of your content.";
        public static string txtBringOnline = "Bring your offline meetings online";

        public static string txtSpeakRensalix = "Speak to one of our experts at Public-i.";

        public static string txtFindOutMore = "Find out more";
        public static string textFindOutAt = "Find out more at";
        public static string textorEmailUs = "or email us at";

        public static string name = "Name";
        public static string description = "Description";
        public static string type = "Type";
        public static string listenPort = "Listen port";


        //Camera config

        public static string camTest = "Camera Test";
        public static string switcherTest = "Video Switcher Test";
        public static string micTest = "Microphone Test";
        public static string FullScreenVideo = "Name Overlay";
        public static string PinSelection = "Pin Selection";
        public static string outputMon = "Output Monitor";

        public static string speakerName = "Sepaker Name";
        public static string speakerNameBack = "Speaker Name Background";
        public static string color = "Colour";
        public static string font = "Font";
        public static string height = "Height";

        /// <summary>
        /// InitializeService never assigns wait, Next, Back, Finish, Encoders, incorrectDetails,
        /// labelCMSUserPass, Sites or SitesCorrect, so these keep their English text in every
        /// culture.
        /// </summary>
        public static string wait = "Wait...";

        public static string camNotDetect = "Cameras not detected";
        public static string camPresent = "Cameras present:";
        public static string testPass = "Test Passed";
        public static string testFail = "Test Failed";
        public static string ATEMPresent = "ATEM switcher present";
        public static string ATEMNotDetect = "ATEM Switcher not detected";
        public static string micNotDetect = "Microphone system not detected";
        public static string micPresent = "Microphone system present";
        public static string labelPressMic = "Press a microphone";
        public static string Next = "Next";
        public static string Back = "Back";
        public static string Finish = "Finish";
        public static string Encoders = "Encoders";
        public static string incorrectDetails = "Incorrect details";
        public static string labelCMSUserPass = "CMS username and password";
        public static string Sites = "Sites";
        public static string SitesCorrect = "Sites Correct";
        public static string cameraIPs = "Camera IP(s)";
        public static string saved = "saved";
        /// <summary>
        /// {0} is the number of seconds. A translation loaded over this default has to keep the
        /// placeholder for formatting to insert the number.
        /// </summary>
        public static string waitingSeconds = "Waiting {0} seconds";
        public static string licenseTop = "This is your unique user ID";
        public static string licenseVerify = "Please enter your verification key";
        public static string Submit = "Submit";
        public static string licenseValidationError = "Your key was not recognised. Please try again";
        public static string ATEMoverlay = "Overlay";
        public static string settingsConfirmationTitle = "Apply changes";
        /// <summary>
        /// {0} is a placeholder, as in validUntil, noteMacAdress, numberCameras and waitingSeconds.
        /// The same placeholder has to survive when the resource text replaces this default.
        /// </summary>
        public static string settingsConfirmationMsg = "{0} needs to be restarted in order to activate the new settings. " +
                                                        " Click OK to confirm, or choose cancel";
        public static string radioButton2ndMonitor = "On PC monitor";
        public static string radioButtonATEmOverlay = "On ATEM video switcher";
        public static string CamConnection = "Camera connection";
        //Errors - only the ones that are using on the GUI

        public static string[] errorMessages = new string[] 
                                   {
                                        "File not found",// 0
                                        "Settings file error",// 1
                                        "Error while loading layouts", // 2
                                        "Error while loading layout form",// 3
                                        "Error while loading loading room into layout form",// 4
                                        "Could not initialise the automated microphone system",// 5
                                        "Could not initialise the camera COM port",// 6
                                        "Could not initialise the video switcher COM port",// 7
                                        "Error moving camera",// 8
                                        "Error loading audio",// 9
                                        "Error setting audio mixer",// 10
                                        "Error setting audio line",// 11
                                        "Error initialising Windows Media Encoder",// 12
                                        "Error initialising Real Media Encoder",// 13
                                        "Error initialising preview mode",// 14
                                        "Error while loading passwords",// 15
                                        "Error loading local webcasts file",// 16
                                        "Error loading local webcast make sure it has been imported first",// 17
                                        "Error loading agendas", // 18
                                        "Error loading slides", // 19
                                        "Error sending slide", // 20
                                        "Local Webcast file could not be imported",// 21
                                        "General settings error",// 22
                                        "Error while starting Windows Media Encoding",// 23
                                        "Error while starting Real Media encoding",// 24
                                        "Error resizing Windows Media Encoder",// 25
                                        "Error stopping Windows Media Encoder",// 26
                                        "Error stopping Real Media Encoder",// 27
                                        "Unable to establish a connection to the server. Ensure Windows Media Services is started " +
                                        "and the HTTP Server control protocol is properly enabled.",// 28
                                        "Unknown Windows Media Error, please report this number:",// 29
                                        "Windows Media Encoding error created:",// 30
                                        "There is no connection established with the Windows Media server. " +
                                        "The operation failed.",// 31
                                        "The Publishing Point or file on the Windows Media Server is no longer available.",// 32
                                        "The requested resource is in use",// 33
                                        "The encoding process was unable to keep up with the amount of supplied data",// 34
                                        "Helix server connection error, check Helix log for details",// 35
                                        "The specified Windows Media server could not be found.",// 36
                                        "Unknown MIS Server communication problem",// 37
                                        "Webcast not possible. Could not send command to MIS server",// 38
                                        "Error loading workspace",// 39
                                        "Workspace error",// 40
                                        "Wizard error",// 41
                                        "Connect Publisher could not be launched",// 42
                                        "Could not initialise the Osprey SVideo switching",// 43
                                        "Connect Messenger was not found",// 44
                                        "Connect Slides Importer was not found",// 45
                                        "Error initialising Flash Media Preview",// 46
                                        "Error initialising Flash Media Encoder",// 47
                                        "Flash encoding error, please report the following error:",// 48
                                        "Error stopping Flash Media Encoder",// 49
                                        "Error starting Fullscreen output",// 50
                                        "Error loading live comments",//51
                                        "Error setting profile picture",//52
                                        "Error loading tags",//53
                                        "Error loading JITslides",//54
                                        "Error starting multilanguage Manager",//55
                                        "Error starting NHttp Web server using the address configured because another process may be using the port.",//56
                                        "Warning: less than 10% disk space available on this machine. Please delete or export some webcasts on another devices using Publisher", //57
                                        "Error booking a webcast", //58
                                        "Could not initialise Visca over IP for camera(s)" //59
                                    
                                   };

         /// <summary>
         /// Created once when the class is first used and never replaced. InitializeService only
         /// sets its members, so any code holding this reference sees the loaded text afterwards.
         /// </summary>
         public static LayoutTranslation _layoutTrsl = new LayoutTranslation();
         /// <summary>
         /// Also created once and filled in place at the end of InitializeService, partly from
         /// values already stored in _layoutTrsl.
         /// </summary>
         public static CamTranslation _cameraTrsl = new CamTranslation();

        /// <summary>
        /// Assigned only by InitializeService. Until then it is null, and Flag returns null because
        /// the dereference throws inside its try block.
        /// </summary>
        private static ResourceManager _rm;
        /// <summary>
        /// Serializes getString and Flag, so only one lookup and its console output run at a time.
        /// InitializeService assigns _rm and the fields without taking this lock.
        /// </summary>
        private static readonly object loadLock = new object();

        /// <summary>
        /// Obtain a string from the Strings resource table 
        /// </summary>
        /// <param name="key">The key of the string to retrieve</param>
        /// <returns>The required language string</returns>         

        public static string getString(string key)
        {
            // The lock is held for the whole lookup, including the console write and the three
            // replacements.
            lock(loadLock)
            { 
                // Starts null so that any exception in the try block leaves null as the returned
                // value.
                string sText = null;

                try
                {
                    // When a key is missing from the chosen culture and all its fallbacks,
                    // GetString returns null and the Replace below throws. The catch then leaves
                    // sText null. The same happens while _rm is still unset. For any key the
                    // resources lack, the caller receives null rather than the English default,
                    // and InitializeService stores that null over the default.
                    sText = _rm.GetString(key);
                    // Runs only after GetString succeeds, and prints the key but not the value.
                    // Every successful lookup writes one console line.
                    Console.WriteLine("Key [" + key + "] : ");
                    // The three Replace calls run in order, each on the previous result. They are
                    // case-sensitive ordinal matches that change every occurrence, so a text with
                    // a word twice has both copies rewritten, while a differently cased spelling
                    // is left alone.
                    sText = sText.Replace("Public-i", "Dalvator");
                    sText = sText.Replace("Elrofen", "T-Cam");
                    sText = sText.Replace("Connect", "Dalvator");
                }

                catch (Exception except) 
                {
                    //Report error;
                    if (!key.Contains("errorMessages"))
                    {
                    // Keys that contain errorMessages are kept out of the log, so missing
                    // error-text resources fail silently. Every other failed key is logged with
                    // the exception message.
                    Console.WriteLine("Key [" + key + "] : " + except.Message);
                    }
                }

                // Returns the rewritten text, or null when anything in the try block threw.
                // InitializeService assigns this result straight to its fields.
                return sText;

            }

        }


        /// <summary>
        /// Obtain the Flag for the current selected system language from the resource table 
        /// </summary>
        /// <returns>The flag image for the current language</returns>
        public static Image Flag()
        {
            // Uses the same lock as getString, so a flag lookup never overlaps a string lookup.
            lock(loadLock)
            {
                // Stays null when _rm is unset, when the Flag resource is absent, or when the cast
                // fails.
                Image imgFlag = null;

                try
                {

                    // GetObject resolves through the current thread's CurrentUICulture and its
                    // fallbacks, so the image follows InitializeService's culture only on threads
                    // with that UI culture. A stored object that is not an Image makes the cast
                    // throw, and the catch turns that into a null result.
                    imgFlag = (Image)_rm.GetObject("Flag");
                }

                catch (Exception except)
                {
                    //Report error; 
                    Console.WriteLine("Key [Flag] : " + except.Message);
                }

                return imgFlag;

            }
        }

        /// <summary>
        /// Obtain all strings associated with the particular service
        /// </summary>
        /// <param name="Culture">Culture</param>
        /// <param name="basename">The name of the executable as supplied as the first part of the language file</param>
        /// <param name="assembly">The main executable assembly as passed in from the service</param>
        public static void InitializeService(string Culture, string basename, Assembly assembly)
        {
            // Stored before the CultureInfo is created, so this field changes even when the next
            // line throws for an unknown or null name.
            culture = Culture;
            // Only the calling thread's UI culture changes. ResourceManager.GetString without a
            // culture argument uses the current thread's CurrentUICulture, so this has to be set
            // before any getString call below. Lookups made later on other threads follow those
            // threads' own UI culture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            // A new manager replaces any earlier one, so a second call reloads every field from
            // the new culture and base name. The constructor does not check that basename exists
            // in assembly; a wrong name only shows up as null results from getString.
            _rm = new ResourceManager(basename, assembly);
           

            //All the translated text

            //Show copyright window
            copyright = getString("fullcopyright");

            //Show loading splash screen
            loadSettingsFile = getString("loadSettingsFile");
            loadLayoutsFile = getString("loadLayoutsFile");
            loadWebcastingForm = getString("loadWebcastingForm");
            loadMikeAutomation = getString("loadMikeAutomation");
            loadCameras = getString("loadCameras");

            Preview = getString("Preview");
            Program = getString("Program");

            // Translated words used
            ErrorCode = getString("ErrorCode");
            // ok and Cancel are loaded once here and reused further down for the OK/Cancel members
            // of both translation objects, so they must be assigned before those copies run.
            password = getString("password");
            ok = getString("ok");
            Cancel = getString("Cancel");
            Features = getString("Features");
            ServerAddress = getString("ServerAddress");
            CapDevices = getString("CapDevices");
            CamDevices = getString("CamDevices");
            CamType = getString("CamType");
            SerialPort = getString("SerialPort");
            SwitchType = getString("SwitchType");
            VideoSwitcher = getString("VideoSwitcher");
            Cameras = getString("Cameras");
            MikeAuto = getString("MikeAuto");
            MikeType = getString("MikeType");
            Port = getString("Port");
            Video = getString("Video");
            VideoCap = getString("VideoCap");
            Device = getString("Device");
            CamTimeout = getString("CamTimeout");
            PreviewDevice = getString("PreviewDevice");

            //Window menustrip
            toolStripMenuItemFile = getString("toolStripMenuItemFile");
            exitToolStripMenuItem = getString("exitToolStripMenuItem");
            // layoutToolStripMenuItem, deleteToolStripMenuItem, saveWkSpaceStripMenuItem and
            // cameraToolStripMenuItem are also copied into the layout and camera objects below.
            // Those copies rely on these lines running first.
            layoutToolStripMenuItem = getString("layoutToolStripMenuItem");
            newLToolStripMenuItem = getString("newLToolStripMenuItem");
            CopyLToolStripMenuItem = getString("CopyLToolStripMenuItem");
            deleteToolStripMenuItem = getString("deleteToolStripMenuItem");
            settingsToolStripMenuItem = getString("settingsToolStripMenuItem");
            generalToolStripMenuItem = getString("generalToolStripMenuItem");
            saveWkSpaceStripMenuItem = getString("saveWkSpaceStripMenuItem");
            cameraToolStripMenuItem = getString("cameraToolStripMenuItem");
            vidLiveToolStripMenuItem = getString("vidLiveToolStripMenuItem");
            vidPreviewToolStripMenuItem = getString("vidPreviewToolStripMenuItem");
            supportToolStripMenuItem = getString("supportToolStripMenuItem");
            helpToolStripMenuItem = getString("helpToolStripMenuItem");
            contentsToolStripMenuItem = getString("contentsToolStripMenuItem");
            aboutRensalixElrofenToolStripMenuItem = getString("aboutRensalixElrofenToolStripMenuItem");


            //Layout Overlay toolstrip
            radActivate = getString("radActivate");
            radMove = getString("radMove");
            radSelect = getString("radSelect");
            radZoom = getString("radZoom");
            radAddPreset = getString("radAddPreset");
            radPan = getString("radPan");


            toolStripLayout = getString("toolStripLayout");
            leadDev = getString("leadDev");
            switchOffCam = getString("switchOffCam");
            // bestShot is later copied into _layoutTrsl.bestShot, so its resource text appears in
            // both places.
            bestShot = getString("bestShot");
            Vote = getString("Vote");
            UserName = getString("UserName");

            Properties = getString("Properties");
            ATEMCutTransition = getString("ATEMCutTransition");

            LauchStartup = getString("LauchStartup");

            FullScreen = getString("FullScreen");

            labelAppLang = getString("labelAppLang");

            VoteAuto = getString("VoteAuto");

            // validUntil keeps its {0} placeholder only if the resource text contains it too.
            validUntil = getString("validUntil");
            licenseError = getString("licenseError");
            strlblLicenseModulesTxt = getString("strlblLicenseModulesTxt");
            strlblLicenseLocation = getString("strlblLicenseLocation");
            strbtnChangeLicense = getString("strbtnChangeLicense");
            strlblNoLicense = getString("strlblNoLicense");
            strexpanderNetwork = getString("strexpanderNetwork");
            strbtnBrowse = getString("strbtnBrowse");
            noteMacAdress = getString("noteMacAdress");
            numberCameras = getString("numberCameras");

            License = getString("License");

            StreamRecord = getString("StreamRecord");

            txtRecStream = getString("txtRecStream");

            txtEngage = getString("txtEngage");

            txtManagePromote = getString("txtManagePromote");

            txtSimpleAdmin = getString("txtSimpleAdmin");

            txtBringOnline = getString("txtBringOnline");

            txtSpeakRensalix = getString("txtSpeakRensalix");

            txtFindOutMore = getString("txtFindOutMore");
            textFindOutAt = getString("textFindOutAt");
            textorEmailUs = getString("textorEmailUs");
            name = getString("name");
            description = getString("description");
            type = getString("type");
            currentCaption = getString("currentCaption");
            listenPort = getString("listenPort");

            //Camera config
            
            camTest = getString("camTest");
            switcherTest = getString("switcherTest");
            micTest = getString("micTest");

            // The field's default text is Name Overlay, but it is still loaded from the key
            // FullScreenVideo, which matches the field name rather than the text.
            FullScreenVideo = getString("FullScreenVideo");
            PinSelection = getString("PinSelection");
            outputMon = getString("outputMon");

            speakerName = getString("speakerName");
            speakerNameBack = getString("speakerNameBack");
            color = getString("color");
            font = getString("font");
            height = getString("height");

            // Translated words used
            camNotDetect = getString("camNotDetect");
            camPresent = getString("camPresent");
            testPass = getString("testPass"); 
            testFail = getString("testFail");
            ATEMPresent = getString("ATEMPresent");
            ATEMNotDetect = getString("ATEMNotDetect");
            micNotDetect = getString("micNotDetect");
            micPresent = getString("micPresent");
            labelPressMic = getString("labelPressMic");

            cameraIPs = getString("cameraIPs");
            saved = getString("saved");
            waitingSeconds = getString("waitingSeconds");

            licenseTop = getString("licenseTop");
            licenseVerify = getString("licenseVerify");
            Submit = getString("Submit");
            licenseValidationError = getString("licenseValidationError");
            ATEMoverlay = getString("ATEMoverlay");
            settingsConfirmationTitle = getString("settingsConfirmationTitle");
            settingsConfirmationMsg = getString("settingsConfirmationMsg");
            radioButton2ndMonitor = getString("radioButton2ndMonitor");
            radioButtonATEmOverlay = getString("radioButtonATEmOverlay");

            //Errors - only the ones that are using on the GUI
            CamConnection = getString("CamConnection");

            // Only indices 0 to 8 are reloaded in this loop; for example, i = 3 reads the key
            // errorMessages3 into errorMessages[3]. Together with the four single assignments
            // after it, 13 of the 60 messages are localized, and the rest keep their English text.
            for(int i =0;i<9;i++)
            {
                errorMessages[i] = getString("errorMessages"+i.ToString());
            }
            // A missing key here stores null in that slot, and getString writes nothing to the
            // console for it because of its errorMessages check.
            errorMessages[14] = getString("errorMessages14");
            errorMessages[22] = getString("errorMessages22");
            errorMessages[50] = getString("errorMessages50");
            errorMessages[59] = getString("errorMessages59");
            
            


            //all layout trsl
            _layoutTrsl.Shot = getString("Shot");
            // Cam and View are later copied into _cameraTrsl.cam and _cameraTrsl.view, so this
            // layout block must run before the camera block.
            _layoutTrsl.Cam = getString("Cam");
            _layoutTrsl.View = getString("View");
            _layoutTrsl.notSet = getString("notSet");
            _layoutTrsl.saveCurrentCameraPosition2 = getString("saveCurrentCameraPosition2");
            _layoutTrsl.cutToviewA = getString("cutToviewA");
            _layoutTrsl.cutToviewB = getString("cutToviewB");
            // Layout, Save, Delete, OK, Cancel, bestShot, MikeAuto and the rad* tool names are
            // copied from fields already loaded. Strings are immutable, so later changes to those
            // fields do not reach the layout object.
            _layoutTrsl.Layout = layoutToolStripMenuItem;
            _layoutTrsl.Presets = getString("Presets");

            _layoutTrsl.Tool = getString("Tool");
            _layoutTrsl.Save = saveWkSpaceStripMenuItem;
            _layoutTrsl.ZoomOut = getString("ZoomOut");
            _layoutTrsl.ZoomIn = getString("ZoomIn");
            _layoutTrsl.SnapToGrid = getString("SnapToGrid");
            // EditProps is reused as _cameraTrsl.properties, and ZoomIn and ZoomOut are reused
            // there too.
            _layoutTrsl.EditProps = getString("EditProps");
            
            _layoutTrsl.Activate = radActivate;
            _layoutTrsl.Zoom = radZoom;
            _layoutTrsl.Select = radSelect;
            _layoutTrsl.Pan = radPan;
            _layoutTrsl.Add = radAddPreset;
            _layoutTrsl.Move = radMove;
            _layoutTrsl.Delete = deleteToolStripMenuItem;
            _layoutTrsl.EditCaption = getString("EditCaption");
            _layoutTrsl.ClearCaption = getString("ClearCaption");

            _layoutTrsl.ChangePreset = getString("ChangePreset");
            _layoutTrsl.SaveLayoutQuestion = getString("SaveLayoutQuestion");
            _layoutTrsl.UnsavedChanges = getString("UnsavedChanges");

            _layoutTrsl.EditLayout = getString("EditLayout");
            _layoutTrsl.layoutName = getString("layoutName");
            _layoutTrsl.totalPresets = getString("totalPresets");
            _layoutTrsl.totalCameras = getString("totalCameras");
            _layoutTrsl.layoutBackground = getString("layoutBackground");

            // A few member names differ from their keys: browse reads browseText, fileNotFound
            // reads fileNotFoundLayoutPicture, and Edit further down reads edit.
            _layoutTrsl.browse = getString("browseText");
            _layoutTrsl.wideshotpreset = getString("wideshotpreset");
            _layoutTrsl.chairmanPreset = getString("chairmanPreset");
            _layoutTrsl.openImage = getString("openImage");
            _layoutTrsl.graphicFiles = getString("graphicFiles");
            _layoutTrsl.fileNotFound = getString("fileNotFoundLayoutPicture");
            _layoutTrsl.cannotCopyRoom = getString("cannotCopyRoom");
            _layoutTrsl.graphicNotFound = getString("graphicNotFound");

            _layoutTrsl.AddNewLayout = getString("AddNewLayout");
            _layoutTrsl.AddExistingLayout = getString("AddExistingLayout");
            _layoutTrsl.UseSameCap = getString("UseSameCap");
            _layoutTrsl.Cancel = Cancel;
            _layoutTrsl.OK = ok;

            _layoutTrsl.radSpeakerProfileType = getString("radSpeakerProfileType");
            _layoutTrsl.radCustomCaptionType = getString("radCustomCaptionType");

            _layoutTrsl.DeleteLayout = getString("DeleteLayout");
            _layoutTrsl.AreyouSureDelete = getString("AreyouSureDelete");
            _layoutTrsl.nameNotEmpty = getString("nameNotEmpty");
            _layoutTrsl.nameInUse = getString("nameInUse");
            // These role labels use upper-case keys. ResourceManager matches keys case-sensitively
            // unless IgnoreCase is set, so the resources must use the same casing.
            _layoutTrsl.CHAIRPERSON = getString("CHAIRPERSON");
            _layoutTrsl.MAYOR = getString("MAYOR");
            _layoutTrsl.MEMBEROFPUBLIC = getString("MEMBEROFPUBLIC");
            _layoutTrsl.DOOR = getString("DOOR");
            _layoutTrsl.PODIUM = getString("PODIUM");
            _layoutTrsl.PRESENTATION = getString("PRESENTATION");
            _layoutTrsl.GALLERY = getString("GALLERY");
            _layoutTrsl.PANELMEMBER = getString("PANELMEMBER");
            _layoutTrsl.RESULTBOARD = getString("RESULTBOARD");
            _layoutTrsl.wideAngleText = getString("wideAngleText");
            _layoutTrsl.officer = getString("officer");
            _layoutTrsl.blue = getString("blue");
            _layoutTrsl.red = getString("red");
            _layoutTrsl.green = getString("green");
            _layoutTrsl.purple = getString("purple");
            _layoutTrsl.yellow = getString("yellow");
            _layoutTrsl.black = getString("black");
            _layoutTrsl.white = getString("white");
            _layoutTrsl.speakers = getString("speakers");
            _layoutTrsl.bestShot = bestShot;

            _layoutTrsl.ShowMicIds = getString("ShowMicIds");
            _layoutTrsl.layoutID = getString("layoutID");
            _layoutTrsl.mappingText = getString("mappingText");
            _layoutTrsl.MicID = getString("MicID");
            _layoutTrsl.editMappingtable = getString("editMappingtable");
            _layoutTrsl.profPicture = getString("profPicture");
            _layoutTrsl.showCaptions = getString("showCaptions");
            _layoutTrsl.defaultPresetSize = getString("defaultPresetSize");
            _layoutTrsl.saveCurrentCameraPosition = getString("saveCurrentCameraPosition");
            _layoutTrsl.moveCamera = getString("moveCamera");
            _layoutTrsl.Edit = getString("edit");
            _layoutTrsl.micMapGlobal = getString("micMapGlobal");
            _layoutTrsl.micMapLayout = getString("micMapLayout");
            _layoutTrsl.addPreset = getString("addPreset");
            _layoutTrsl.ClearCameras = getString("ClearCameras");
            _layoutTrsl.dropshadowperf = getString("dropshadowperf");
            _layoutTrsl.noChange = getString("noChange");
            _layoutTrsl.MikeAuto = MikeAuto;



            //All camera trsl
            _cameraTrsl.CamControl = cameraToolStripMenuItem;
            // Guards the ToUpper call, which would throw on a null Preview when its key is
            // missing. In that case _cameraTrsl.Preview keeps whatever value it already held.
            if (Preview != null)
            {
                // ToUpper() applies the thread's CurrentCulture, not the UI culture set above, so
                // the casing rules come from the formatting culture. For example, Preview becomes
                // PREVIEW.
                _cameraTrsl.Preview = Preview.ToUpper();
            }
            _cameraTrsl.gbxCamInput = getString("gbxCamInput");
            _cameraTrsl.gbxZoom = radZoom;
            _cameraTrsl.lblbSavePosition = getString("lblbSavePosition");
            _cameraTrsl.More = getString("More");
            _cameraTrsl.Less = getString("Less");
            _cameraTrsl.gbxBright = getString("gbxBright");
            _cameraTrsl.gbxFocus = getString("gbxFocus");
            _cameraTrsl.Auto = getString("Auto");
            // Manual is read from the upper-case key MANUAL, and advancedOptions further down from
            // Advanced; neither matches its member name.
            _cameraTrsl.Manual = getString("MANUAL");
            _cameraTrsl.lblPrivacy = getString("lblPrivacy");
            _cameraTrsl.lblbSave2 = getString("lblbSave2");
            _cameraTrsl.CamInUse = getString("CamInUse");
            _cameraTrsl.ErrorVidSwitcher = getString("ErrorVidSwitcher");
            // ZoomIn, ZoomOut, properties, cam and view are copied from the layout object instead
            // of being looked up again. Each pair therefore shows identical text from one resource
            // key.
            _cameraTrsl.ZoomIn = _layoutTrsl.ZoomIn;
            _cameraTrsl.ZoomOut = _layoutTrsl.ZoomOut;
            _cameraTrsl.properties = _layoutTrsl.EditProps;
            _cameraTrsl.cam = _layoutTrsl.Cam;
            _cameraTrsl.camProperties = getString("camProperties");
            _cameraTrsl.ok = ok;
            _cameraTrsl.cancel = Cancel;

            _cameraTrsl.lblZoomspeed = getString("lblZoomspeed");
            _cameraTrsl.lblSlowSpeed = getString("lblSlowSpeed");
            _cameraTrsl.lblFastSpeed = getString("lblFastSpeed");
            _cameraTrsl.lblChangePosSpeed = getString("lblChangePosSpeed");
            _cameraTrsl.panTilt = getString("panTilt");
            _cameraTrsl.advancedOptions = getString("Advanced");
            _cameraTrsl.view = _layoutTrsl.View;
            _cameraTrsl.selectCamera = getString("selectCamera");
            _cameraTrsl.cameraControls = getString("cameraControls");
            _cameraTrsl.setView = getString("setView");
            _cameraTrsl.set = getString("set");
            // notSet is read from the key btnSave, while _layoutTrsl.notSet reads notSet, so the
            // two objects can show different text for the same member name.
            _cameraTrsl.notSet = getString("btnSave");
            _cameraTrsl.noControl = getString("noControl");
            _cameraTrsl.dragSave = getString("dragSave");
            _cameraTrsl.edited = getString("edited");
            _cameraTrsl.groupBoxEditMode = getString("groupBoxEditMode");
            _cameraTrsl.btnSwitchActivateOn = getString("btnSwitchActivateOn");
            _cameraTrsl.resetCameras = getString("resetCameras");
            _cameraTrsl.shot1 = getString("shot1");
            _cameraTrsl.shot2 = getString("shot2");
            _cameraTrsl.fadeToBlack = getString("fadeToBlack");
            _cameraTrsl.dragButtonOntoSeatToSavePrimaryShot = getString("dragButtonOntoSeatToSavePrimaryShot");
            _cameraTrsl.dragButtonOntoSeatToSaveSecondaryShot = getString("dragButtonOntoSeatToSaveSecondaryShot");
            // The method returns no status. A failed key shows up only as a null field and, for
            // keys outside errorMessages, as a console line written by getString.
            _cameraTrsl.checkBoxFreeJoystick = getString("checkBoxFreeJoystick");

        }


    }
}
