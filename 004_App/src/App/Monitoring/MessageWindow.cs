/*
 * Collects wrapped text messages in a window that hides instead of closing, so it can be shown
 * again with its messages intact. Only ForceClose really closes it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using LanguageCore;

namespace App.Monitoring
{
	public sealed partial class MessageWindow : Window
	{
		public MessageWindow()
		{
			this.InitializeComponent();
			this.messagePanel.Children.Clear();
		}

		public void AddMessage(string message)
		{
			try
			{
				TextBlock textBlock = new TextBlock();
				textBlock.Text = message;
				textBlock.TextWrapping = TextWrapping.Wrap;
				this.messagePanel.Children.Add(textBlock);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		public void ForceClose()
		{
			this.forceClose = true;
			base.Close();
		}

		/// <summary>
		/// Cancelling the close and hiding keeps the same instance reusable. ForceClose sets the
		/// flag first, so its close goes through.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (this.forceClose)
			{
				return;
			}
			base.Hide();
			e.Cancel = true;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			Uri uri = new Uri(StringTable.GetString(786509454));
			base.Icon = BitmapFrame.Create(uri);
		}

		private bool forceClose;
	}
}
