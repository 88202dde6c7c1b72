/*
 * Shows the shared log entries newest first. Closing hides the window instead, so the same window
 * can be shown again; it only really closes once the dispatcher is shutting down.
 */
using System.ComponentModel;
using System.Windows;

namespace BelleNex
{
	public partial class LogWindow : Window
	{
		public LogWindow()
		{
			InitializeComponent();
			_listViewLog.ItemsSource = CustomEventLog.Instance.Entries;
			_listViewLog.Items.SortDescriptions.Add(new SortDescription(nameof(LogRecord.CreationTime), ListSortDirection.Descending));
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if(Application.Current.Dispatcher.HasShutdownStarted)
			{
				base.OnClosing(e);
				return;
			}
			e.Cancel = true;
			this.Hide();
		}

		private void MenuItem_Clear(object sender, RoutedEventArgs e)
		{
			CustomEventLog.Instance.Clear();
		}

		private void MenuItem_Export(object sender, RoutedEventArgs e)
		{

		}

		private void MenuItem_Close(object sender, RoutedEventArgs e)
		{

		}
	}
}
