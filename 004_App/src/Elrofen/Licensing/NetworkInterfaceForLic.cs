/*
 * Takes a snapshot of the machine's network adapters for licensing. getNetworkInterfaces walks
 * every interface the OS reports and skips loopback, tunnel and unknown types. It copies each
 * remaining adapter's name, description, type and MAC into a plain object. The MAC has a public
 * setter and a private getter, so callers read it only through getMacAddress.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Elrofen.Licensing
{
    public class NetworkInterfaceForLic
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public NetworkInterfaceType Type { get; set; }
        public string MacAddress { private get; set; }

        public NetworkInterfaceForLic() { }

        public string getMacAddress()
        {
            return MacAddress;
        }

        public static NetworkInterfaceForLic[] getNetworkInterfaces()
        {
            List<NetworkInterfaceForLic> lstNetworkInterfaceObject = new List<NetworkInterfaceForLic>();
            NetworkInterface[] networkInterfaceObject = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterFaceObjectPhysical in networkInterfaceObject)
            {
                // Adapters are kept in the order GetAllNetworkInterfaces returns them, whatever
                // their operational status.
                if (networkInterFaceObjectPhysical.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && networkInterFaceObjectPhysical.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                    && networkInterFaceObjectPhysical.NetworkInterfaceType != NetworkInterfaceType.Unknown)
                {
                    NetworkInterfaceForLic networkInterFaceObject = new NetworkInterfaceForLic();
                    networkInterFaceObject.Description = networkInterFaceObjectPhysical.Description;
                    // PhysicalAddress.ToString gives uppercase hex digits without separators,
                    // twelve for a six-byte address. It gives an empty string when the adapter has
                    // no physical address.
                    networkInterFaceObject.MacAddress = networkInterFaceObjectPhysical.GetPhysicalAddress().ToString();
                    networkInterFaceObject.Name = networkInterFaceObjectPhysical.Name;
                    networkInterFaceObject.Type = networkInterFaceObjectPhysical.NetworkInterfaceType;
                    lstNetworkInterfaceObject.Add(networkInterFaceObject);
                }
            }
            return lstNetworkInterfaceObject.ToArray();
        }
    }
}
