// Stand-in for DirectShowLib's VMR9 compositor members (IVMRImageCompositor9, AMMediaType,
// VMR9VideoStreamInfo), which NuGet here does not serve. Only the members that OverlayCompositor
// uses; the VMR9 renderer that would call them exists on Windows only.
using System;

namespace DirectShowLib
{
    public class AMMediaType
    {
    }

    public struct VMR9VideoStreamInfo
    {
        public IntPtr pddsVideoSurface;
    }

    public interface IVMRImageCompositor9
    {
        int InitCompositionDevice(IntPtr pD3DDevice);

        int TermCompositionDevice(IntPtr pD3DDevice);

        int SetStreamMediaType(int dwStrmID, AMMediaType pmt, bool fTexture);

        int CompositeImage(IntPtr pD3DDevice, IntPtr pddsRenderTarget, AMMediaType pmtRenderTarget, long rtStart, long rtEnd, int dwClrBkGnd, VMR9VideoStreamInfo[] pVideoStreamInfo, int cStreams);
    }
}
