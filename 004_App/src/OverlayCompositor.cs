/*
 * Draws a text caption over video frames as a custom image compositor for the DirectShow VMR9
 * renderer. The renderer calls InitCompositionDevice and TermCompositionDevice around a device's
 * life and CompositeImage once per frame. CompositeImage copies the first stream's surface onto
 * the render target and, when overlay text is set, draws a filled strip at the bottom with the
 * text on it. The device wrapper, sprite and font are rebuilt together by ResetDevice when the
 * device pointer changes or a frame throws. Setters only store values, and syncRoot keeps
 * RecreateFont from swapping the font or texture while a frame is drawn.
 */
using DirectShowLib;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
public sealed class OverlayCompositor : IVMRImageCompositor9, IDisposable
{
    /// <summary>
    /// Held while a frame is drawn and by RecreateFont, so the font and strip texture are not
    /// replaced mid-frame.
    /// </summary>
    private object syncRoot = new Object();
    /// <summary>
    /// Raw pointer of the device the wrappers were built for, compared on each call to detect a new
    /// device.
    /// </summary>
    private IntPtr devicePointer;
    private Device device;
    private Sprite sprite;
    private SharpDX.Direct3D9.Font font;
    private Texture backgroundTexture;
    private System.Drawing.Point overlayPosition;
    private System.Drawing.Size textureSize;
    private System.Drawing.Font drawingFont;
    private FontDescription fontDescription;
    private string overlayText;
    private System.Drawing.Color textColor;
    /// <summary>
    /// Colors are kept twice: the System.Drawing value for the getters and a BGRA copy for the
    /// Direct3D calls.
    /// </summary>
    private RawColorBGRA rawTextColor;
    private int bitmapHeight;
    private System.Drawing.Color backgroundColor;
    private RawColorBGRA rawBackgroundColor;
    private bool overlayVisible;
    public OverlayCompositor()
    {
        SetBackgroundColor(System.Drawing.Color.Black);
        SetBitmapHeight(40);
        SetFont(new System.Drawing.Font(StringTable.GetString(786499698), 15f));
        SetTextColor(System.Drawing.Color.White);
        // Replaces the description SetFont just built, so the Direct3D font uses a fixed height of
        // 15 instead of the drawing font's Height.
        fontDescription = new FontDescription
        {
            Height = 15,
            FaceName = StringTable.GetString(786499698)
        };
        SetOverlayText(string.Empty);
    }
    /// <summary>
    /// Always returns 0 (S_OK), so the renderer keeps running even when a frame failed and its
    /// exception was caught.
    /// </summary>
    public int CompositeImage(IntPtr d3dDevice, IntPtr renderTarget, AMMediaType renderTargetType, long startTime, long endTime, int backgroundColorValue, VMR9VideoStreamInfo[] videoStreamInfo, int streamCount)
    {
        Surface targetSurface = null;
        Surface videoSurface = null;
        try
        {
            if (devicePointer != d3dDevice)
            {
                ResetDevice(d3dDevice);
            }
            // Wrapping adds no COM reference but disposing the wrapper releases one, so each
            // pointer is AddRef'd first to keep the renderer's own reference intact.
            Marshal.AddRef(renderTarget);
            targetSurface = CppObject.FromPointer<Surface>(renderTarget);
            SurfaceDescription targetDescription = targetSurface.Description;
            RawRectangle targetRectangle = new RawRectangle(0, 0, targetDescription.Width, targetDescription.Height);
            // Only stream 0 is used; any other entries in videoStreamInfo are ignored.
            Marshal.AddRef(videoStreamInfo[0].pddsVideoSurface);
            videoSurface = CppObject.FromPointer<Surface>(videoStreamInfo[0].pddsVideoSurface);
            SurfaceDescription videoDescription = videoSurface.Description;
            RawRectangle videoRectangle = new RawRectangle(0, 0, videoDescription.Width, videoDescription.Height);
            lock (syncRoot)
            {
                // The strip texture is built once, as wide as the video and GetBitmapHeight tall;
                // later height or background color changes apply only after ResetDevice or
                // RecreateFont disposes it.
                if (backgroundTexture == null)
                {
                    Bitmap bitmap = new Bitmap(videoDescription.Width, GetBitmapHeight());
                    try
                    {
                        Graphics.FromImage(bitmap).FillRectangle(new SolidBrush(GetBackgroundColor()), 0, 0, bitmap.Width, bitmap.Height);
                        MemoryStream memoryStream = new MemoryStream();
                        try
                        {
                            bitmap.Save(memoryStream, ImageFormat.Bmp);
                            memoryStream.Position = 0L;
                            // The bitmap goes through an in-memory BMP because Texture.FromStream
                            // loads from an image file format.
                            backgroundTexture = Texture.FromStream(device, memoryStream, -2, -2, 1, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.None, 0);
                        }
                        finally
                        {
                            memoryStream.Dispose();
                        }
                        // The loaded texture can differ in size from the bitmap, so its real size
                        // is read back for positioning.
                        SurfaceDescription textureDescription = backgroundTexture.GetLevelDescription(0);
                        textureSize = new System.Drawing.Size(textureDescription.Width, textureDescription.Height);
                    }
                    finally
                    {
                        bitmap.Dispose();
                    }
                }
                device.SetRenderTarget(0, targetSurface);
                // Copies the whole video surface onto the whole render target, stretching when
                // their sizes differ.
                device.StretchRectangle(videoSurface, videoRectangle, targetSurface, targetRectangle, TextureFilter.None);
                device.BeginScene();
                sprite.Begin(SpriteFlags.AlphaBlend);
                // With null or empty text only the video is copied and the sprite pass draws
                // nothing.
                if (!string.IsNullOrEmpty(GetOverlayText()))
                {
                    overlayPosition.X = 0;
                    // Bottom-aligns the strip: for a 480-high video and a 40-high texture, Y = 480
                    // - 0 - 40 = 440, and the text starts 2 pixels in, at (2, 442).
                    overlayPosition.Y = videoRectangle.Bottom - videoRectangle.Top - textureSize.Height;
                    // The background color is passed again as the sprite tint, which multiplies
                    // the color already filled into the texture.
                    sprite.Draw(backgroundTexture, rawBackgroundColor, null, default(RawVector3), new RawVector3((float)overlayPosition.X, (float)overlayPosition.Y, 0f));
                    font.DrawText(sprite, GetOverlayText(), overlayPosition.X + 2, overlayPosition.Y + 2, rawTextColor);
                }
                sprite.End();
                device.EndScene();
            }
        }
        catch (AccessViolationException)
        {
            // Closes the sprite and scene so they are not left open, then rebuilds the device
            // objects from the pointer given for this frame.
            if (sprite != null)
            {
                sprite.End();
            }
            if (device != null)
            {
                device.EndScene();
            }
            ResetDevice(d3dDevice);
        }
        catch (SharpDXException)
        {
            if (sprite != null)
            {
                sprite.End();
            }
            if (device != null)
            {
                device.EndScene();
            }
            ResetDevice(d3dDevice);
        }
        catch (Exception)
        {
        }
        finally
        {
            // These release the references added before wrapping, after a failed frame too.
            videoSurface?.Dispose();
            targetSurface?.Dispose();
        }
        return 0;
    }
    public int InitCompositionDevice(IntPtr d3dDevice)
    {
        try
        {
            if (devicePointer != d3dDevice)
            {
                ResetDevice(d3dDevice);
            }
        }
        catch (Exception)
        {
        }
        return 0;
    }
    public int SetStreamMediaType(int streamId, AMMediaType mediaType, bool texture)
    {
        // Accepts every stream format without checking it.
        return 0;
    }
    public int TermCompositionDevice(IntPtr d3dDevice)
    {
        try
        {
            // Clearing the pointer makes the next InitCompositionDevice or CompositeImage rebuild
            // the device objects even for the same device.
            devicePointer = IntPtr.Zero;
            ReleaseDevice();
        }
        catch (Exception)
        {
        }
        return 0;
    }
    public void Dispose()
    {
        ReleaseDevice();
    }
    /// <summary>
    /// Disposes the device-dependent objects before the device wrapper, whose disposal releases the
    /// reference ResetDevice added; each field is nulled so a second call does nothing.
    /// </summary>
    private void ReleaseDevice()
    {
        if (font != null)
        {
            font.Dispose();
            font = null;
        }
        if (sprite != null)
        {
            sprite.Dispose();
            sprite = null;
        }
        if (device != null)
        {
            device.Dispose();
            device = null;
        }
        if (backgroundTexture != null)
        {
            backgroundTexture.Dispose();
            backgroundTexture = null;
        }
    }
    private void ResetDevice(IntPtr d3dDevice)
    {
        // Releasing first also disposes backgroundTexture, so the next frame rebuilds it on the
        // new device.
        ReleaseDevice();
        Marshal.AddRef(d3dDevice);
        devicePointer = d3dDevice;
        device = CppObject.FromPointer<Device>(d3dDevice);
        sprite = new Sprite(device);
        font = new SharpDX.Direct3D9.Font(device, fontDescription);
    }
    public string GetOverlayText()
    {
        return overlayText;
    }
    public void SetOverlayText(string text)
    {
        overlayText = text;
    }
    public System.Drawing.Color GetTextColor()
    {
        return textColor;
    }
    public void SetTextColor(System.Drawing.Color color)
    {
        textColor = color;
        // For example Color.FromArgb(255, 255, 128, 0) becomes BGRA (0, 128, 255, 255).
        rawTextColor = new RawColorBGRA(color.B, color.G, color.R, color.A);
    }
    public System.Drawing.Font GetFont()
    {
        return drawingFont;
    }
    public void SetFont(System.Drawing.Font value)
    {
        // Only the description changes here; the Direct3D font picks it up at the next ResetDevice
        // or RecreateFont.
        drawingFont = value;
        fontDescription = new FontDescription
        {
            Height = value.Height,
            FaceName = value.FontFamily.Name
        };
    }
    public int GetBitmapHeight()
    {
        return bitmapHeight;
    }
    public void SetBitmapHeight(int height)
    {
        // Takes effect only when the strip texture is next rebuilt.
        bitmapHeight = height;
    }
    public System.Drawing.Color GetBackgroundColor()
    {
        return backgroundColor;
    }
    public void SetBackgroundColor(System.Drawing.Color color)
    {
        backgroundColor = color;
        // Like the bitmap height, the fill color reaches the texture only when it is rebuilt, but
        // the tint changes at the next frame.
        rawBackgroundColor = new RawColorBGRA(color.B, color.G, color.R, color.A);
    }
    public bool IsOverlayVisible()
    {
        return overlayVisible;
    }
    public void SetOverlayVisible(bool visible)
    {
        overlayVisible = visible;
    }
    internal void RecreateFont()
    {
        // Rebuilds the Direct3D font from the current description on the current device and drops
        // the strip texture so the next frame recreates it with the current height and color.
        lock (syncRoot)
        {
            if (font != null)
            {
                font.Dispose();
                font = null;
            }
            if (backgroundTexture != null)
            {
                backgroundTexture.Dispose();
                backgroundTexture = null;
            }
            font = new SharpDX.Direct3D9.Font(device, fontDescription);
        }
    }
}
