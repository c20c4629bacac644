/*
 * Dialog for viewing and replacing a license file and for showing the MAC address of each network
 * interface. ShowLicense either opens straight on the interface list (request-only) or loads the
 * configured license and preselects the interface whose MAC it carries. Browsing checks a chosen
 * file step by step, and OK is enabled only when every check passes. OK copies that file into the
 * license folder and closes with DialogResult true. The chosen path, quota and active flag can
 * still be read through the getters after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App.Monitoring
{
	public sealed partial class LicenseWindow : Window
	{
		public LicenseWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// This is the only place logger is set, so the handlers depend on it running first. In
		/// request-only mode the method selects the first interface row and loads no license.
		/// Otherwise any failure while loading the configured file is logged, shown with
		/// errorMessage and leaves OK disabled.
		/// </summary>
		public void ShowLicense(FileLogger logger, Elrofen.Settings settings, bool requestOnly, string licenseFolder)
		{
			this.logger = logger;
			this.settings = settings;
			this.requestOnly = requestOnly;
			this.licenseFolder = licenseFolder;
			this.EnableOk();
			// EnableOk is undone at once, so the dialog opens with OK disabled until a browsed
			// file passes the checks.
			this.okButton.IsEnabled = false;
			// Lets bindings in the window resolve against its own public members, such as
			// NetworkInterfaces.
			base.DataContext = this;
			if (requestOnly)
			{
				this.mainGrid.Visibility = Visibility.Collapsed;
				this.interfaceExpander.IsExpanded = true;
				this.interfaceGrid.SelectedIndex = 0;
				return;
			}
			this.errorGrid.Visibility = Visibility.Collapsed;
			this.errorText.Visibility = Visibility.Collapsed;
			try
			{
				LicenseFile licenseFile = new LicenseFile(settings.softwarecontrol.licensefile);
				this.ShowLicenseDetails(licenseFile);
				this.licenseFileText.Text = this.settings.softwarecontrol.licensefile;
				// Counts rows in the order getNetworkInterfaces returns them, so the index is
				// right only if the grid lists interfaces in that same order. With no MAC match
				// the selection stays as it is.
				int num = 0;
				foreach (Elrofen.Licensing.NetworkInterfaceForLic networkInterfaceForLic in Elrofen.Licensing.NetworkInterfaceForLic.getNetworkInterfaces())
				{
					if (networkInterfaceForLic.getMacAddress().Equals(licenseFile.GetMacAddress()))
					{
						this.interfaceGrid.SelectedIndex = num;
						break;
					}
					num++;
				}
			}
			catch (Exception ex)
			{
				this.logger.LogPrimary(StringTable.GetString(786509038) + ex.ToString());
				MessageBox.Show(this.errorMessage);
				this.okButton.IsEnabled = false;
			}
		}

		private void ShowLicenseDetails(LicenseFile licenseFile)
		{
			this.holderText.Text = licenseFile.GetHolder();
			this.summaryText.Text = string.Format(this.validityFormat, licenseFile.GetExpiry());
		}

		private void EnableOk()
		{
			this.okButton.IsEnabled = true;
		}

		/// <summary>
		/// Replaces the StringTable defaults for the error message and for the validity and MAC
		/// formats, which later handlers read, and sets every caption and column header.
		/// </summary>
		public void ApplyLocalizedText(string okText, string cancelText, string title, string validityFormat, string errorMessage, string subtitle, string detail, string browseText, string errorTextValue, string expanderHeader, string chooseText, string macFormat, string interfaceNameHeader, string macAddressHeader, string statusHeader)
		{
			this.Title = title;
			this.okButton.Content = okText;
			this.cancelButton.Content = cancelText;
			this.subtitleText.Text = subtitle;
			this.detailText.Text = detail;
			this.browseButton.Content = browseText;
			this.errorText.Text = errorTextValue;
			this.interfaceExpander.Header = expanderHeader;
			this.chooseButton.Content = chooseText;
			this.errorMessage = errorMessage;
			this.validityFormat = validityFormat;
			this.macFormat = macFormat;
			this.interfaceNameColumn.Header = interfaceNameHeader;
			this.macAddressColumn.Header = macAddressHeader;
			this.statusColumn.Header = statusHeader;
		}

		public LicenseInfo GetPendingLicense()
		{
			return this.pendingLicense;
		}

		public void SetPendingLicense(LicenseInfo license)
		{
			this.pendingLicense = license;
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			this.SetPendingLicense(null);
			if (this.GetSelectedFilePath() != null)
			{
				FileInfo fileInfo = new FileInfo(this.GetSelectedFilePath());
				// This is plain concatenation, so licenseFolder must already end with a directory
				// separator. CopyTo with overwrite true replaces any earlier copy with the same
				// name, and afterwards the stored path points at the copy.
				string text = this.licenseFolder + fileInfo.Name;
				fileInfo.CopyTo(text, true);
				this.SetSelectedFilePath(text);
			}
			base.DialogResult = new bool?(true);
			base.Close();
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
			base.Close();
		}

		public Elrofen.Licensing.NetworkInterfaceForLic[] NetworkInterfaces
		{
			get
			{
				return Elrofen.Licensing.NetworkInterfaceForLic.getNetworkInterfaces();
			}
		}

		public string GetSelectedFilePath()
		{
			return this.selectedFilePath;
		}

		public void SetSelectedFilePath(string path)
		{
			this.selectedFilePath = path;
		}

		public int GetLicenseQuota()
		{
			return this.licenseQuota;
		}

		public void SetLicenseQuota(int quota)
		{
			this.licenseQuota = quota;
		}

		public bool GetLicenseActive()
		{
			return this.licenseActive;
		}

		public void SetLicenseActive(bool active)
		{
			this.licenseActive = active;
		}

		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			bool flag = true;
			Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
			openFileDialog.Filter = StringTable.GetString(786505924);
			bool? flag2 = openFileDialog.ShowDialog();
			// ShowDialog returns bool?, and this test is true only when the user confirmed a file.
			// Cancel (false) and null skip everything.
			if (flag2.GetValueOrDefault() == flag & flag2 != null)
			{
				LicenseFile licenseFile = null;
				try
				{
					licenseFile = new LicenseFile(openFileDialog.FileName);
				}
				catch (Exception ex)
				{
					this.logger.LogPrimary(StringTable.GetString(786509038) + ex.ToString());
					MessageBox.Show(this.errorMessage);
					this.okButton.IsEnabled = false;
					this.errorText.Visibility = Visibility.Visible;
					return;
				}
				// The checks run in order: well-formed, signature, this machine. Each failure
				// logs, shows errorMessage, disables OK and shows errorText. The first two
				// failures log the same table entry.
				if (licenseFile.IsWellFormed())
				{
					if (licenseFile.IsSignatureValid())
					{
						if (licenseFile.IsForThisMachine())
						{
							this.okButton.IsEnabled = true;
							this.selectedFilePath = openFileDialog.FileName;
							this.selectedFileText.Text = openFileDialog.FileName;
							this.ShowLicenseDetails(licenseFile);
							this.licenseFileText.Text = openFileDialog.FileName;
							// Quota and active flag are stored only on full success, so after a
							// failed browse the getters return the last good values or 0 and
							// false.
							this.SetLicenseQuota(licenseFile.GetQuota());
							this.SetLicenseActive(licenseFile.IsActive());
							MessageBox.Show(string.Format(this.validityFormat, licenseFile.GetExpiry()));
							this.errorText.Visibility = Visibility.Hidden;
						}
						else
						{
							this.logger.LogPrimary(StringTable.GetString(786505966));
							MessageBox.Show(this.errorMessage);
							this.okButton.IsEnabled = false;
							this.errorText.Visibility = Visibility.Visible;
						}
					}
					else
					{
						this.logger.LogPrimary(StringTable.GetString(786505729));
						MessageBox.Show(this.errorMessage);
						this.okButton.IsEnabled = false;
						this.errorText.Visibility = Visibility.Visible;
					}
				}
				else
				{
					this.logger.LogPrimary(StringTable.GetString(786505729));
					MessageBox.Show(this.errorMessage);
					this.okButton.IsEnabled = false;
					this.errorText.Visibility = Visibility.Visible;
				}
			}
		}

		private void OnInterfaceSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// -1 means no row is selected. The list is queried again and indexed by row, so the
			// grid must hold the same interfaces in the same order.
			if (this.interfaceGrid.SelectedIndex != -1)
			{
				Elrofen.Licensing.NetworkInterfaceForLic[] networkInterfaces = Elrofen.Licensing.NetworkInterfaceForLic.getNetworkInterfaces();
				this.macAddressText.Text = string.Format(this.macFormat, networkInterfaces[this.interfaceGrid.SelectedIndex].getMacAddress());
			}
		}

		private FileLogger logger;

		private int licenseQuota;

		private bool licenseActive;

		private Elrofen.Settings settings;

		private string licenseFolder;

		private LicenseInfo pendingLicense;

		private string errorMessage = StringTable.GetString(786505992);

		private string validityFormat = StringTable.GetString(786506025);

		private string macFormat = StringTable.GetString(786506110);

		private string selectedFilePath = string.Empty;

		private bool requestOnly = true;
	}
}
