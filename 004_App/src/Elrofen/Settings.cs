using System.IO;
using System.Xml.Serialization;

namespace Elrofen
{
    /// <summary>
    /// Our settings class.
    /// </summary>
    [XmlRoot("settings")]
    public class Settings
    {

        /// <summary>
        /// The serializer runs the constructor first, so any element missing from the file keeps
        /// these defaults, and a new Settings saves a complete document.
        /// </summary>
        [XmlElement("softwarecontrol", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settingsSoftwarecontrol softwarecontrol = new settingsSoftwarecontrol();

        [XmlElement("micautomation", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settingsMicautomation micautomation = new settingsMicautomation();

        [XmlElement("capturedriver", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settingsCaptureDriver capturedriver = new settingsCaptureDriver();

        [XmlElement("cameracontrol", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settingsCameracontrol cameracontrol = new settingsCameracontrol();

        [XmlElement("fullscreen", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settingsFullscreen fullscreencontrol = new settingsFullscreen();

        [XmlElement("fullscreenslide", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public settingsSlidesFullscreen fullscreenslidecontrol = new settingsSlidesFullscreen();

        [XmlElement("remotecontrol", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public remotecontrol remotecontrol = new remotecontrol();

        /// <summary>
        /// Written as an attribute on the root. A file that carries one overwrites this default on
        /// load.
        /// </summary>
        [XmlAttribute]
        public string version = StringTable.GetString(786503910);

        public Settings() { }

        /// <summary>
        /// A missing file throws FileNotFoundException; XML that does not fit the types throws
        /// InvalidOperationException.
        /// </summary>
        public static Settings FromFile(string file)
        {
            // This instance only supplies the type and is replaced by the deserialized object.
            Settings settings = new Settings();

            // Open XMl-file and deserialize->(opens streamreader,)reads from given xml-file according to the type which is being deserilized
            // and casts it to ("my")Settings-type
            XmlSerializer serializer = new XmlSerializer(settings.GetType()); // instance of serializer object
            StreamReader reader = new StreamReader(file);                     // instance of readerobject with path from readFromFile
            settings = (Settings)serializer.Deserialize(reader);              // serilize xml-file to settings-object type
            reader.Close();

            // Minimum of 15, applied on load only: a stored 8 becomes 15, while 40 is kept. Saving
            // writes whatever value the object holds at that moment.
            if (settings.fullscreencontrol.speakerbackheight < 15)
            {
                settings.fullscreencontrol.speakerbackheight = 15;
            }

            return settings;
        }

        /// <summary>
        /// Save it to file!
        /// </summary>
        /// <param name="file">Filename to save to.</param>
        public static void SaveSettingsFile(string file, Settings settings)
        {
            // Create a new XmlSerializer instance with the type of the Settings class
            XmlSerializer serializer = new XmlSerializer(settings.GetType());
            // Create a new file stream for writing the XML file
            StreamWriter writer = new StreamWriter(file);

            // Serialize the settings into a XML file
            serializer.Serialize(writer, settings);

            // Close the file and cleanup variables
            writer.Close();
        }
    }
}
