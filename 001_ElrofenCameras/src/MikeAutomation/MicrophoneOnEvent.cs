/*
 * Microphone-on event that adds an unqualified speaker element to the inherited id, serialized as
 * a namespace-free XML root.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Elrofen.Cameras.MikeAutomation
{
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class microphoneOnEvent : microphoneEvent
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string speaker { get; set; }
    }
}
