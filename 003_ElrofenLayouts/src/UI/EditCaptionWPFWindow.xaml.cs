/*
 * Dialog for editing a seat's caption. The constructor shrinks the window and hides the
 * speaker-profile controls and the custom-caption radio button, then checks one radio according to
 * the speaker id: 0 selects the custom caption and fills the text box, and any other id selects
 * the profile. The movable label is given the seat type and preset. Afterwards the Get methods
 * read the choice: with custom checked they return 0 and the box text, otherwise the stored id and
 * an empty caption. The two radio handlers keep the combo and the text box enabled opposite to
 * each other.
 */
using Elrofen.Layouts;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Elrofen.Layouts.UI
{
    /// <summary>
    /// Interaction logic for EditCaptionWPFWindow.xaml
    /// </summary>
    public partial class EditCaptionWPFWindow : Window
    {
        private int speakerid ;
        public EditCaptionWPFWindow(string caption, int speakerID, int presetID, SeatType seatype, bool noSpeakerProfile)
        {
            InitializeComponent();
            this.Height = 140;
            // The caption box moves into grid row 1, and the label now spans four rows.
            captionTextBox.SetValue(Grid.RowProperty, 1);
            speakerProfileButton.Visibility = Visibility.Hidden;
            speakerProfileCombo.Visibility = Visibility.Hidden;
            movableLabel.SetValue(Grid.RowSpanProperty, 4);
            customCaptionButton.Visibility = Visibility.Hidden;
            this.speakerid = speakerID;


            if (speakerID == 0)
            {
                customCaptionButton.IsChecked = true;
                this.captionTextBox.Focus();
            }
            else
            {
                speakerProfileButton.IsChecked = true;
            }

            // Only a custom caption, signalled by speaker id 0, is copied into the text box. For a
            // profile speaker the box keeps its XAML text.
            if (speakerID == 0)
            {
                customCaptionButton.IsChecked = true;
                this.captionTextBox.Text = caption;
            }
            else
            {
                speakerProfileButton.IsChecked = true;
            }

            // This overrides the choice above: custom is checked even when speakerID is non-zero,
            // so GetSpeakerID then returns 0.
            if (noSpeakerProfile == true)
            {
                // since no speaker have been defined, no need to select speaker profile
                this.speakerProfileCombo.Visibility = System.Windows.Visibility.Hidden;
                this.speakerProfileButton.Visibility = System.Windows.Visibility.Hidden;
                this.customCaptionButton.IsChecked = true;
            }

            this.movableLabel.SeatType = seatype;
            this.movableLabel.presetID = presetID;
            this.movableLabel.ToolTip = null;
        }

        public void SetLanguage(string EditCaption, string sbtnOK, string sbtnCancel, string sradSpeakerProfileType, string sradCustomCaptionType)
        {
            this.Title = EditCaption;
            this.okButton.Content = sbtnOK;
            this.cancelButton.Content = sbtnCancel;
            this.speakerProfileButton.Content = sradSpeakerProfileType;
            this.customCaptionButton.Content = sradCustomCaptionType;
        }
        public int GetSpeakerID()
        {
            // IsChecked is a nullable bool, so a null state counts as not checked. For example,
            // speakerID 7 with the profile radio checked returns 7, and with custom checked
            // returns 0.
            if (customCaptionButton.IsChecked == true)
                return 0;
            else
            {
                return this.speakerid;
            }
        }
        public String GetCustomCaption()
        {
            // Returns the box text only when custom is checked. Otherwise it returns an empty
            // string, so choosing a profile clears the caption.
            if (customCaptionButton.IsChecked == true)
                return captionTextBox.Text;
            else
                return "";
        }

        public String GetCaption()
        {
            string caption="";
            if (customCaptionButton.IsChecked == true)
                caption = captionTextBox.Text;
            return caption;
        }

        /// <summary>
        /// Same toggle as radButton_Checked: the custom radio enables the text box and disables the
        /// combo, and the profile radio does the reverse.
        /// </summary>
        private void cbxSpeakerProfile_Changed(object sender, EventArgs e)
        {
            if (customCaptionButton.IsChecked == true)
            {
                speakerProfileCombo.IsEnabled = false;
                captionTextBox.IsEnabled = true;
            }
            else
            {
                speakerProfileCombo.IsEnabled = true;
                captionTextBox.IsEnabled = false;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog closes it and
            // returns the value to the caller.
            this.DialogResult =true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult =false;
            this.Close();
        }

        private void radButton_Checked(object sender, RoutedEventArgs e)
        {
            if (customCaptionButton.IsChecked == true)
            {
                speakerProfileCombo.IsEnabled = false;
                captionTextBox.IsEnabled = true;
            }
            else
            {
                speakerProfileCombo.IsEnabled = true;
                captionTextBox.IsEnabled = false;
            }
        }
    }
}
