using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    /// <summary>
    /// General device data under the base property "device": name, identity (version, serial,
    /// product) and MAC addresses. Each reported value goes to TrigEvent, which a device's own
    /// handler overrides to raise its events.
    /// </summary>
    public class DeviceHandler : ABaseHandler
    {
        private static readonly Dictionary<string, DeviceEventArgs.eDeviceEventType> Values = new Dictionary<string, DeviceEventArgs.eDeviceEventType>
        {
            { "name", DeviceEventArgs.eDeviceEventType.Name },
            { "version", DeviceEventArgs.eDeviceEventType.Version },
            { "serial", DeviceEventArgs.eDeviceEventType.Serial },
            { "product", DeviceEventArgs.eDeviceEventType.Product },
            { "macs", DeviceEventArgs.eDeviceEventType.MacAddresses }
        };

        public DeviceHandler(SscCommon common)
            : base(common, "device")
        {
            Handlers.Add("name", Device_Changed);
            Handlers.Add("identity", Device_Changed);
            Handlers.Add("network", Device_Changed);

            Subscribe(new string[] { BaseProperty, "name" });
            Subscribe(new string[] { BaseProperty, "identity", "version" });
            Subscribe(new string[] { BaseProperty, "identity", "serial" });
            Subscribe(new string[] { BaseProperty, "identity", "product" });
            Subscribe(new string[] { BaseProperty, "network", "ether", "macs" });
        }

        /// <summary>
        /// data is the JProperty under "device"; every known value in it, at any depth, is
        /// reported as text (a list such as the MAC addresses as its JSON).
        /// </summary>
        private void Device_Changed(JContainer data)
        {
            DeviceEventArgs.eDeviceEventType type;
            foreach (JProperty p in data.DescendantsAndSelf().OfType<JProperty>().ToList())
            {
                if (Values.TryGetValue(p.Name, out type))
                {
                    TrigEvent(type, p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
                }
            }
        }

        protected virtual void TrigEvent(DeviceEventArgs.eDeviceEventType type, string value)
        {
        }
    }
}
