// Stand-in for DirectShowLib's device enumeration (DsDevice, FilterCategory), which NuGet here
// does not serve. There is no DirectShow outside Windows, so this machine has no capture devices.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class DsDevice : IDisposable
    {
        public string Name { get; }

        public IMoniker Mon { get; }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            return new DsDevice[0];
        }

        public void Dispose()
        {
        }
    }
}
