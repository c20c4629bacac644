using System.Xml.Serialization;

namespace Elrofen
{
    /// <summary>
    /// The sections of the settings file, with only the values the program reads. Elements a
    /// section does not name are skipped on load.
    /// </summary>
    public class settingsSoftwarecontrol
    {
        [XmlElement("licensefile")]
        public string licensefile;
    }

    public class settingsMicautomation
    {
    }

    public class settingsCaptureDriver
    {
    }

    public class settingsCameracontrol
    {
    }

    public class settingsFullscreen
    {
        [XmlElement("speakerbackheight")]
        public int speakerbackheight;
    }

    public class settingsSlidesFullscreen
    {
    }

    public class remotecontrol
    {
    }
}
