/*
 * Base XML-serialized microphone event carrying an id attribute; XmlInclude lets the serializer
 * handle both on and off subtypes.
 */
using System;
using System.Xml.Serialization;

namespace Elrofen.Cameras.MikeAutomation
{
    [Serializable]
    [XmlInclude(typeof(microphoneOnEvent))]
    [XmlInclude(typeof(microphoneOffEvent))]
    public class microphoneEvent
    {
        [XmlAttribute]
        public int id { get; set; }
    }
}
