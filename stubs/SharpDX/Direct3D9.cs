// Stand-in for SharpDX.Direct3D9 (Device, Sprite, Font, Texture, Surface and their descriptions
// and flags), which NuGet here does not serve; CppObject, ComObject and the Raw* types come from
// the served SharpDX package. Direct3D 9 is a Windows renderer and is not rebuilt: the wrappers
// keep the native pointer they are given (and release it on Dispose, as ComObject does), report
// an empty surface, and draw nothing.
using System;
using System.IO;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct3D9
{
    public enum Usage
    {
        None
    }

    public enum Format
    {
        Unknown
    }

    public enum Pool
    {
        Managed
    }

    public enum Filter
    {
        None
    }

    public enum TextureFilter
    {
        None
    }

    public enum SpriteFlags
    {
        AlphaBlend
    }

    public struct SurfaceDescription
    {
        public int Width;

        public int Height;
    }

    public struct FontDescription
    {
        public int Height;

        public string FaceName;
    }

    public class Surface : ComObject
    {
        public Surface(IntPtr nativePtr) : base(nativePtr)
        {
        }

        public SurfaceDescription Description
        {
            get { return default(SurfaceDescription); }
        }
    }

    public class Device : ComObject
    {
        public Device(IntPtr nativePtr) : base(nativePtr)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, Surface renderTarget)
        {
        }

        public void StretchRectangle(Surface sourceSurface, RawRectangle? sourceRectangle, Surface destSurface, RawRectangle? destRectangle, TextureFilter filter)
        {
        }

        public void BeginScene()
        {
        }

        public void EndScene()
        {
        }
    }

    public class Texture : ComObject
    {
        public Texture(IntPtr nativePtr) : base(nativePtr)
        {
        }

        public static Texture FromStream(Device device, Stream stream, int width, int height, int levelCount, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            return new Texture(IntPtr.Zero);
        }

        public SurfaceDescription GetLevelDescription(int level)
        {
            return default(SurfaceDescription);
        }
    }

    public class Sprite : ComObject
    {
        public Sprite(Device device) : base(IntPtr.Zero)
        {
        }

        public void Begin(SpriteFlags flags)
        {
        }

        public void Draw(Texture texture, RawColorBGRA color, RawRectangle? sourceRectangle, RawVector3? center, RawVector3? position)
        {
        }

        public void End()
        {
        }
    }

    public class Font : ComObject
    {
        public Font(Device device, FontDescription fontDescription) : base(IntPtr.Zero)
        {
        }

        public int DrawText(Sprite sprite, string text, int x, int y, RawColorBGRA color)
        {
            return 0;
        }
    }
}
