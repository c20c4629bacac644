// Stand-in for WPFMediaKit's DirectShow capture view (VideoCaptureElement, MultimediaUtil), which
// NuGet here does not serve. It lists the video inputs through DirectShowLib's DsDevice and keeps
// the device and format it is given; it renders no video, so Play shows nothing.
using System.Windows;
using DirectShowLib;

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        public static DsDevice[] VideoInputDevices
        {
            get { return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice); }
        }
    }

    public class VideoCaptureElement : FrameworkElement
    {
        public DsDevice VideoCaptureDevice { get; set; }

        public int DesiredPixelWidth { get; set; }

        public int DesiredPixelHeight { get; set; }

        public int FPS { get; set; }

        public void Play()
        {
        }
    }
}
