/*
 * Carries a bitmap with an event; only code in the same assembly can set it.
 */
using System;
public sealed class BitmapEventArgs : EventArgs
{
    private System.Drawing.Bitmap image;
    public BitmapEventArgs()
    {
    }
    public System.Drawing.Bitmap GetImage()
    {
        return this.image;
    }
    internal void SetImage(System.Drawing.Bitmap value)
    {
        this.image = value;
    }
}
