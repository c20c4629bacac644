namespace App.Monitoring
{
    /// <summary>
    /// Interaction logic for SplashWindow
    /// </summary>
    public sealed partial class SplashWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private bool m_bAboutHideable;
        private System.DateTime m_timeBegin;
        private System.Windows.Threading.DispatcherTimer m_MessageTimer = new System.Windows.Threading.DispatcherTimer();

        public SplashWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Update the message display
        /// </summary>
        void updateMessageDisplay(object sender, System.EventArgs e)
        {
            // Hours, minutes and seconds left, so 1 min 05 s displays "0:01:05"; a passed time is
            // shown with a minus sign.
            System.TimeSpan left = m_timeBegin - System.DateTime.Now;
            CountdownText.Text = "Message box x: " + (left < System.TimeSpan.Zero ? "-" : "") + left.ToString(@"h\:mm\:ss");
        }

        public void ShowSplash(string sCulture, string sLocalizedStringAbount, bool bHideable, string sVermsg, System.Drawing.Image image, LicenseInfo branding, bool UseMessage, System.DateTime TimeBegin)
        {
            // Convert the language name to a .Net culture, to show the localized language name
            System.Globalization.CultureInfo cultureLanguage = new System.Globalization.CultureInfo(sCulture);
            CultureLabel.Content = cultureLanguage.NativeName;
            NoticeText.Text = string.Format(sLocalizedStringAbount, GetCopyright());
            string fullVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            VersionLabel.Content = fullVersion.Split('.')[0] + "." + fullVersion.Split('.')[1] + "." + fullVersion.Split('.')[2] + "." + fullVersion.Split('.')[3];

            m_bAboutHideable = bHideable;
            PanelOne.Visibility = System.Windows.Visibility.Hidden;
            PanelTwo.Visibility = System.Windows.Visibility.Hidden;
            PanelThree.Visibility = System.Windows.Visibility.Visible;
            PanelFour.Visibility = System.Windows.Visibility.Visible;
            PanelFive.Visibility = System.Windows.Visibility.Hidden;
            PanelSix.Visibility = System.Windows.Visibility.Hidden;

            CountdownText.Visibility = UseMessage ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            // The System.Drawing image is saved as a BMP into memory so that WPF's BitmapImage can
            // decode it.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            // Save leaves the stream at its end, so it is rewound or the BitmapImage would read no
            // data.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            bitmap.StreamSource = ms;
            bitmap.EndInit();

            LogoImage.Source = bitmap;
            // The timer starts only when a countdown is wanted. Its first tick comes one second
            // later, so until then CountdownText shows whatever it held before.
            if (UseMessage)
            {
                m_timeBegin = TimeBegin;
                m_MessageTimer.Tick += new System.EventHandler(updateMessageDisplay);
                m_MessageTimer.Interval = System.TimeSpan.FromSeconds(1);
                m_MessageTimer.IsEnabled = true;
            }
        }


        public void SetStatusMessage(string vertext)
        {
            StatusText.Text = vertext + " - ";
            // Causes the item to actually get updated before moving on
            System.Action EmptyDelegate = delegate () { };
            // A synchronous Invoke at Render priority waits until the dispatcher has handled the
            // pending layout and render work, so the text is drawn before this method returns.
            StatusText.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
        }


        public string GetCopyright()
        {
            object[] CopyRight = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
            // The attribute lookup skips inherited attributes, and only the first match is used.
            if (CopyRight.Length == 0)
            {
                return string.Empty;
            }
            return ((System.Reflection.AssemblyCopyrightAttribute)CopyRight[0]).Copyright;
        }

        private void MainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (m_bAboutHideable)
            {
                Close();
            }
        }
    }
}
