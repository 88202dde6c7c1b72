/*
 * A settings window owned by the main window that reactivates its owner when it closes.
 */
using EvveVex;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GalbeTo
{
	public partial class SettingsWindow : Window
	{
		public static TransString TypeTitle = "#Settings";
		public static WindowSaveInfo<SettingsWindow> Info = new WindowSaveInfo<SettingsWindow>();

		public SettingsWindow()
		{
			InitializeComponent();
			Owner = Application.Current.MainWindow;
		}

		private void buttonClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Activation is queued on the dispatcher so it runs after the close finishes, not
			// while the window is still closing.
			this.Dispatcher.BeginInvoke(new Action(() => Owner.Activate()));
		}
	}
}
