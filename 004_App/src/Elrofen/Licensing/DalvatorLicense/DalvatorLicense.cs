/*
 * Maps a license XML file onto classes for XmlSerializer. The ARTEC root holds a Key string and a
 * Body. The Body carries customer, expiry, id, machine code, product, version, site and custom
 * fields as raw strings, plus nested parameters, modules and update info. Each module has a name,
 * an expiry, its own parameters and an enabled attribute. Parameters are lists of name/value text
 * pairs. fromFile reads a whole file into this tree and converts nothing beyond the boolean
 * fields. Element names are case-sensitive, so Body expects "ExpDate" while a module expects
 * "expdate".
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Elrofen.Licensing.DalvatorLicense
{
    [XmlRoot(ElementName = "ARTEC")]
    public class ARTEC
    {
        [XmlElement(ElementName = "Key")]
        public string Key { get; set; }
        [XmlElement(ElementName = "Body")]
        public Body Body { get; set; }

        /// <summary>
        /// Deserialize throws InvalidOperationException on XML that does not fit this shape. A
        /// missing file fails when the StreamReader is created. Elements absent from the file leave
        /// their properties null.
        /// </summary>
        public static ARTEC fromFile(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ARTEC));
            StreamReader reader = new StreamReader(path);
            ARTEC artecObject = (ARTEC)serializer.Deserialize(reader);
            reader.Close();
            return artecObject;
        }
    }

    [XmlRoot(ElementName = "Body")]
    public class Body
    {
        [XmlElement(ElementName = "CustomerInfo")]
        public string CustomerInfo { get; set; }
        [XmlElement(ElementName = "ExpDate")]
        public string ExpDate { get; set; }
        [XmlElement(ElementName = "Id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "MachineCode")]
        public string MachineCode { get; set; }
        [XmlElement(ElementName = "NrOfStudents")]
        public string NrOfStudents { get; set; }
        [XmlElement(ElementName = "ProductInfo")]
        public string ProductInfo { get; set; }
        [XmlElement(ElementName = "ProductType")]
        public string ProductType { get; set; }
        [XmlElement(ElementName = "Version")]
        public string Version { get; set; }
        /// <summary>
        /// Body and Module share the Parameters type, so the same textparam layout appears at both
        /// levels.
        /// </summary>
        [XmlElement(ElementName = "parameters")]
        public Parameters Parameters { get; set; }
        [XmlElement(ElementName = "modules")]
        public Modules Modules { get; set; }
        [XmlElement(ElementName = "CustomInfo")]
        public string CustomInfo { get; set; }
        [XmlElement(ElementName = "SiteInfo")]
        public string SiteInfo { get; set; }
        [XmlElement(ElementName = "UpdateInfo")]
        public UpdateInfo UpdateInfo { get; set; }
    }

    [XmlRoot(ElementName = "module")]
    public class Module
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "expdate")]
        public string Expdate { get; set; }
        [XmlElement(ElementName = "parameters")]
        public Parameters Parameters { get; set; }
        /// <summary>
        /// The attribute is read as an XML boolean ("true", "false", "1" or "0"). When it is
        /// absent, Enabled stays false.
        /// </summary>
        [XmlAttribute(AttributeName = "enabled")]
        public bool Enabled { get; set; }
    }

    [XmlRoot(ElementName = "modules")]
    public class Modules
    {
        /// <summary>
        /// XmlElement on a list means the module elements repeat directly inside modules with no
        /// extra wrapper. An empty modules element may leave this list empty or null.
        /// </summary>
        [XmlElement(ElementName = "module")]
        public List<Module> Module { get; set; }
    }

    [XmlRoot(ElementName = "parameters")]
    public class Parameters
    {
        /// <summary>
        /// As with modules, textparam elements repeat directly under parameters and are gathered
        /// into this array.
        /// </summary>
        [XmlElement(ElementName = "textparam")]
        public Textparam[] Textparam { get; set; }
    }

    [XmlRoot(ElementName = "textparam")]
    public class Textparam
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "value")]
        public string Value { get; set; }
    }

    [XmlRoot(ElementName = "UpdateInfo")]
    public class UpdateInfo
    {
        /// <summary>
        /// Parsed as an XML boolean, so any other text makes deserialization fail.
        /// </summary>
        [XmlElement(ElementName = "Allowed")]
        public bool Allowed { get; set; }
        [XmlElement(ElementName = "ExpDate")]
        public string ExpDate { get; set; }
    }
}
