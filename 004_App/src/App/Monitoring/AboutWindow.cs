/*
 * Shows an about window with localized texts, a website link, two codes and three step panels. The
 * panels are shown one at a time. The constructor builds the website URL from a table string
 * followed by the access code, points the hyperlink at it and fills the code labels. The field
 * initializers for both codes have already run by then. Clicking a step panel or the advance
 * button moves forward, and the cycle button moves backward. contentHost is hidden only while step
 * three is shown. The link and visit handlers pass a URL to Process.Start, and the copy buttons
 * put the URL or the display code on the clipboard.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using LanguageCore;

namespace App.Monitoring
{
	public sealed partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			this.InitializeComponent();
			// The Uri built two lines down parses this value, so the concatenation must give an
			// absolute URI or the constructor throws.
			this.websiteUrl = StringTable.GetString(786508369) + this.accessCode;
			this.displayCodeText.Text = this.displayCode;
			this.websiteLink.NavigateUri = new Uri(this.websiteUrl);
			this.accessCodeText.Text = this.accessCode;
			// Runs after InitializeComponent because it writes into the named XAML elements.
			this.ApplyTexts();
		}

		private void ApplyTexts()
		{
			this.recStreamText.Text = Trsl.txtRecStream;
			this.engageText.Text = Trsl.txtEngage;
			this.managePromoteText.Text = Trsl.txtManagePromote;
			this.simpleAdminText.Text = Trsl.txtSimpleAdmin;
			this.bringOnlineText.Text = Trsl.txtBringOnline;
			this.speakPublicText.Text = Trsl.txtSpeakRensalix;
			this.findOutMoreText.Text = Trsl.txtFindOutMore;
			this.findOutAtText.Text = Trsl.textFindOutAt + StringTable.GetString(786501450);
			this.emailUsText.Text = StringTable.GetString(786501450) + Trsl.textorEmailUs + StringTable.GetString(786501450);
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		/// <summary>
		/// Same forward steps as OnAdvanceClick, wired to the panels themselves.
		/// </summary>
		private void OnStepOneClick(object sender, MouseButtonEventArgs e)
		{
			this.stepOnePanel.Visibility = Visibility.Collapsed;
			this.stepTwoPanel.Visibility = Visibility.Visible;
		}

		private void OnStepTwoClick(object sender, MouseButtonEventArgs e)
		{
			this.stepTwoPanel.Visibility = Visibility.Collapsed;
			this.stepThreePanel.Visibility = Visibility.Visible;
			this.contentHost.Visibility = Visibility.Collapsed;
		}

		private void OnStepThreeClick(object sender, MouseButtonEventArgs e)
		{
			this.stepThreePanel.Visibility = Visibility.Collapsed;
			this.stepOnePanel.Visibility = Visibility.Visible;
			this.contentHost.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Goes forward 1 → 2 → 3 → 1. The first visible panel found decides the step, and if no
		/// panel is visible nothing changes.
		/// </summary>
		private void OnAdvanceClick(object sender, RoutedEventArgs e)
		{
			if (this.stepOnePanel.Visibility == Visibility.Visible)
			{
				this.stepOnePanel.Visibility = Visibility.Collapsed;
				this.stepTwoPanel.Visibility = Visibility.Visible;
				return;
			}
			if (this.stepTwoPanel.Visibility == Visibility.Visible)
			{
				this.stepTwoPanel.Visibility = Visibility.Collapsed;
				this.stepThreePanel.Visibility = Visibility.Visible;
				this.contentHost.Visibility = Visibility.Collapsed;
				return;
			}
			if (this.stepThreePanel.Visibility == Visibility.Visible)
			{
				this.stepThreePanel.Visibility = Visibility.Collapsed;
				this.stepOnePanel.Visibility = Visibility.Visible;
				this.contentHost.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Goes backward 1 → 3 → 2 → 1, the reverse of OnAdvanceClick, and still keeps contentHost
		/// hidden exactly while step three shows.
		/// </summary>
		private void OnCycleClick(object sender, RoutedEventArgs e)
		{
			if (this.stepOnePanel.Visibility == Visibility.Visible)
			{
				this.stepOnePanel.Visibility = Visibility.Collapsed;
				this.stepThreePanel.Visibility = Visibility.Visible;
				this.contentHost.Visibility = Visibility.Collapsed;
				return;
			}
			if (this.stepTwoPanel.Visibility == Visibility.Visible)
			{
				this.stepTwoPanel.Visibility = Visibility.Collapsed;
				this.stepOnePanel.Visibility = Visibility.Visible;
				return;
			}
			if (this.stepThreePanel.Visibility == Visibility.Visible)
			{
				this.stepThreePanel.Visibility = Visibility.Collapsed;
				this.stepTwoPanel.Visibility = Visibility.Visible;
				this.contentHost.Visibility = Visibility.Visible;
			}
		}

		private void OnVisitWebsiteClick(object sender, RoutedEventArgs e)
		{
			Process.Start(this.websiteUrl);
		}

		private void OnLinkNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.AbsoluteUri);
		}

		private void OnCopyWebsiteClick(object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(this.websiteUrl);
		}

		private void OnCopyCodeClick(object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(this.displayCode);
		}

		/// <summary>
		/// Set once in the constructor and reused by the visit and copy handlers.
		/// </summary>
		private string websiteUrl;

		private string displayCode = StringTable.GetString(786508299);

		private string accessCode = StringTable.GetString(786508338);
	}
}
