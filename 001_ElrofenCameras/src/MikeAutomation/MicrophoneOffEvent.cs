/*
 * Microphone-off event with nothing beyond the inherited id, serialized as a namespace-free XML
 * root.
 */
using System.Xml.Serialization;

namespace Elrofen.Cameras.MikeAutomation
{
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class microphoneOffEvent : microphoneEvent
    {
    }
}
