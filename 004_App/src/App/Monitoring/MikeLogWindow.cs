namespace App.Monitoring
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Media3D;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;
    using Elrofen;
    using Elrofen.Cameras;
    using Elrofen.Cameras.MikeAutomation;

    /// <summary>
    /// Interaction logic for the diagnostics log window
    /// </summary>
    public sealed partial class MikeLogWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        delegate void AppendLogHandler(string s, LogTarget tb);
        delegate void SetTextHandler(string s);
        enum LogTarget
        {
            txtMISDisplay,
            txtElrofenDisplay,
            listBoxMicAuto,

            textBoxCameras
        }

        AppendLogHandler myDelegateSetText;
        SetTextHandler myDelegateSetStatus;

        string MisConfigPath;

        string ElrofenConfigPath;
        string m_MISString = string.Empty;

        /// <summary>
        /// Running character count per target.
        /// </summary>
        Dictionary<LogTarget, int> m_dcControlsReplaceChars = new Dictionary<LogTarget, int>()
        {
            {LogTarget.txtMISDisplay, 0 },
            {LogTarget.txtElrofenDisplay, 0 },
            {LogTarget.listBoxMicAuto, 0 },
            {LogTarget.textBoxCameras, 0 }

        };

        public MikeLogWindow()
        {
            InitializeComponent();

            myDelegateSetText = new AppendLogHandler(ThreadSetText);
            myDelegateSetStatus = new SetTextHandler(ThreadSetStatus);
        }


        public MikeLogWindow(string ElroFenPath, string Mis)
        {
            InitializeComponent();

            myDelegateSetText = new AppendLogHandler(ThreadSetText);
            myDelegateSetStatus = new SetTextHandler(ThreadSetStatus);

            MisConfigPath = Mis;
            ElrofenConfigPath = ElroFenPath;
        }


        public void WriteCamerasLog(string s)
        {
            this.SetText(s, LogTarget.textBoxCameras);

        }


        public void WriteMisDisplay(string s)
        {
            this.SetText(s, LogTarget.txtMISDisplay);
        }
        public void WriteElrofenDisplay(string s)
        {
            this.SetText(s, LogTarget.txtElrofenDisplay);
        }
        /// <summary>
        /// Rx fragments are only buffered in m_MISString and never shown by themselves. An
        /// RxEnd message shows either its own text or, if that is empty, the buffered
        /// fragments. The buffer is cleared after every RxEnd, even when its contents were not
        /// shown.
        /// </summary>
        public void WriteMikeMessage(string MisMessage, MikeMessageType MsgType, bool AddEolString, FileLogger UI)
        {
            bool CanProcess = true;

            string MessageToDisplay = string.Empty;

            switch (MsgType)
            {
                case MikeMessageType.Rx:
                    m_MISString += (MisMessage);
                    CanProcess = false;
                    break;

                case MikeMessageType.RxEnd:

                    if (!string.IsNullOrEmpty(MisMessage))
                    {
                        //Add in the missing opening angled bracket to the string if we are displaying what came back from MIS
                        MessageToDisplay = "<" + MisMessage;
                    }
                    else
                    {
                        //Add in the missing opening angled bracket to the string if we are displaying what came back from MIS
                        MessageToDisplay = "<" + m_MISString;
                    }
                    break;

                case MikeMessageType.VoteData:
                    MessageToDisplay = MisMessage;
                    break;

                case MikeMessageType.Tx:
                    MessageToDisplay = "********** " + MisMessage;
                    break;

                case MikeMessageType.Error:
                    MessageToDisplay = "+++++++++++++++ " + MisMessage;
                    break;
            }
            if (CanProcess)
            {
                // Write the message to the logger that is passed in
                if (AddEolString)
                {
                    UI.LogExtra(MessageToDisplay);
                }
                SetText(MessageToDisplay, LogTarget.listBoxMicAuto);
                if (MsgType == MikeMessageType.RxEnd)
                {
                    //Reset the string as we have put it into the debug window
                    m_MISString = string.Empty;
                }
            }
        }

        public void SetStatus(string Message)
        {

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(myDelegateSetStatus, Message);
            }
            else
            {
                ThreadSetStatus(Message);
            }
        }



        private void ThreadSetStatus(string status)
        {
            StatusBox.Text = status;
        }

        /// <summary>
        /// Appends the text to the window in the region depending upon the control enumeration
        /// </summary>
        /// <param name="s">The string to display</param>
        /// <param name="tb">Which display window to show the message in</param>
        private void SetText(string s, LogTarget tb)
        {

            if (!this.Dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so the calling thread waits until the UI thread has
                // appended the text.
                this.Dispatcher.Invoke(myDelegateSetText, s, tb);
            }
            else
            {
                ThreadSetText(s, tb);
            }
        }

        /// <summary>
        /// Get which text box control we wish to update.
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        private TextBox GetTextBoxControl(LogTarget tb)
        {
            TextBox Textbox = null;

            switch (tb)
            {
                case LogTarget.listBoxMicAuto:
                    Textbox = MicAutoBox;
                    break;
                case LogTarget.textBoxCameras:
                    Textbox = CamerasBox;
                    break;
                case LogTarget.txtMISDisplay:
                    Textbox = MisDisplayBox;
                    break;
                case LogTarget.txtElrofenDisplay:
                    Textbox = ElrofenDisplayBox;
                    break;
            }

            return Textbox;
        }

        /// <summary>
        /// Appends the text to the window in the region depending upon the control enumeration
        /// </summary>
        /// <param name="s">The string to display</param>
        /// <param name="tb">The control to write the string to</param>
        private void ThreadSetText(string s, LogTarget tb)
        {
            try
            {
                TextBox textBoxControl = GetTextBoxControl(tb);
                char[] charsToTrim = { '\n', '\r' };
                // The count resets after 1,000,000 characters, which bounds the box's memory and
                // append cost.
                if (m_dcControlsReplaceChars[tb] > 1000000)
                {
                    textBoxControl.Clear();
                    m_dcControlsReplaceChars[tb] = 0;
                }
                // Both ends are stripped of CR/LF and exactly one "\n\r" pair is added. For
                // example, "abc\r\n" becomes "abc\n\r", so repeated newlines never pile up.
                textBoxControl.AppendText(s.Trim(charsToTrim) + new string(charsToTrim));
                // This counts the untrimmed input length, so the total can run slightly ahead of
                // the text actually shown.
                m_dcControlsReplaceChars[tb] += s.Length;
                textBoxControl.ScrollToEnd();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing only hides the window, so the same instance keeps its logs and can be shown
            // again.
            if (!m_bIsShuttingdown)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        public void ForceClose()
        {
            // The flag must be set before Close, or Window_Closing would cancel and just hide the
            // window.
            m_bIsShuttingdown = true;
            this.Close();
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            string configpath = string.Empty;
            // If neither radio is checked, the path stays empty and the open below throws. The
            // catch then reports it in a message box.
            if (FirstFileRadio.IsChecked.Value)
            {
                configpath = MisConfigPath;
            }
            if (SecondFileRadio.IsChecked.Value)
            {
                configpath = ElrofenConfigPath;
            }

            FileContentBox.Text = string.Empty;

            try
            {
                // FileShare.Read lets other readers in, but the open fails with an IOException if
                // another process holds the file open for writing.
                StreamReader read = new StreamReader(
                             new FileStream(configpath,
                                 FileMode.Open, FileAccess.Read, FileShare.Read));

                FileContentBox.Text = read.ReadToEnd();
                FileContentBox.ScrollToEnd();
                read.Close();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Only ForceClose sets this, and it lets Window_Closing allow a real close.
        /// </summary>
        private bool m_bIsShuttingdown = false;

    }
}
