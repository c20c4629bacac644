/*
 * A borderless overlay that covers one monitor and shows a caption bar above a content area. The
 * constructor picks the screen by device-name prefix, takes its size and position, and styles the
 * caption label from packed ARGB colours and a System.Drawing font style. The caption starts
 * collapsed. SetMessage shows it for non-empty text and hides it again for null or empty text.
 * Callers put their own content into the ContentControl returned by GetContentHost.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Monitoring
{
    public sealed partial class ScreenCaptionWindow : Window
    {
        public ScreenCaptionWindow(string device, int _rowHeight, int bgColor, string fontFamily, double fontSize, System.Drawing.FontStyle fontStyle, int fontColor)
        {
            InitializeComponent();
            // The first screen whose DeviceName starts with the device prefix wins, because of the
            // break. If no screen matches, the window keeps the size and position from its XAML.
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.DeviceName.StartsWith(device))
                {
                    base.Top = screen.Bounds.Top;
                    base.Left = screen.Bounds.Left;
                    base.Width = screen.Bounds.Width;
                    base.Height = screen.Bounds.Height;
                    break;
                }
            }
            captionRow.Height = new GridLength(_rowHeight);
            messageLabel.Background = getColorBrush(bgColor);
            messageLabel.Foreground = getColorBrush(fontColor);
            messageLabel.FontFamily = new System.Windows.Media.FontFamily(fontFamily);
            // Only single flag values are matched. A combined style such as Bold|Italic (value 3)
            // fits no case and leaves the label's defaults. Strikeout and Underline map to a
            // normal font style.
            switch (fontStyle)
            {
                case System.Drawing.FontStyle.Strikeout:
                    messageLabel.FontStyle = FontStyles.Normal;
                    break;
                case System.Drawing.FontStyle.Italic:
                    messageLabel.FontStyle = FontStyles.Italic;
                    break;
                case System.Drawing.FontStyle.Underline:
                    messageLabel.FontStyle = FontStyles.Normal;
                    break;
                case System.Drawing.FontStyle.Bold:
                    messageLabel.FontWeight = FontWeights.Bold;
                    break;
                case System.Drawing.FontStyle.Regular:
                    messageLabel.FontWeight = FontWeights.Regular;
                    break;
            }
            messageLabel.FontSize = fontSize;
            // The caption stays hidden until SetMessage receives text.
            messageLabel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The int carries alpha in its top byte, as produced by Color.ToArgb. For example, -65536
        /// (0xFFFF0000) gives opaque red, while 16711680 (0x00FF0000) has alpha 0 and yields an
        /// invisible brush.
        /// </summary>
        private System.Windows.Media.SolidColorBrush getColorBrush(int color)
        {
            System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(color);
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B));
        }

        public void SetMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                messageLabel.Content = string.Empty;
                messageLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                messageLabel.Content = message;
                messageLabel.Visibility = Visibility.Visible;
            }
        }

        public ContentControl GetContentHost()
        {
            return contentHost;
        }
    }
}
