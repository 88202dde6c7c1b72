/*
 * A WPF panel that shows the RPM settings as checkboxes and lists one RpmItem for each RpmList in
 * RpmManager. Each highlight or warning checkbox writes its setting back and asks AirListManager
 * to update every list. Connecting, from the refresh button or by turning on the start-up option,
 * opens all lists, redraws their items, then rechecks AirListManager state and refreshes
 * MainPartFiles. Adding a server opens its new list before its item is shown.
 */
using System.Windows;
using System.Windows.Controls;
using EvveVex;
using Common;

namespace DalriFen
{
	public partial class SetsPartRpm : UserControl
	{
		private static SetsRPM Sets = Settings.Instance.RPM;
		private static RpmManager Man = RpmManager.Instance;

		/// <summary>
		/// Nothing here sets this back to false, and while it is true the refresh button stays
		/// disabled.
		/// </summary>
		private bool Connected = false;

		public SetsPartRpm()
		{
			InitializeComponent();
			Show();
		}

		public void Show()
		{
			checkRepeatLight.IsChecked = Sets.RepeatHighlight.Val;
			checkRepeatWarn.IsChecked = Sets.RepeatWarning.Val;
			checkPlayedLight.IsChecked = Sets.PlayedHighlight.Val;
			checkPlayedWarn.IsChecked = Sets.PlayedWarning.Val;
			checkConnect.IsChecked = Sets.InitOnStart.Val;

			listServers.Items.Clear();
			foreach(RpmList a in RpmManager.Instance )
			{
				listServers.Items.Add( new RpmItem(a) );
			}

			// With the start-up option on, the lists count as already connected, so refresh starts
			// disabled.
			if (Sets.InitOnStart.Val) Connected = true;
			buttonRefresh.IsEnabled = !Connected;
		}

		public void ShowList()
		{
			foreach (RpmItem a in listServers.Items)
			{
				a.Show();
			}
		}

		private void checkRepeatLight_Click( object sender, RoutedEventArgs e )
		{
			// IsChecked is a nullable bool, so comparing it to true turns null into false.
			Sets.RepeatHighlight.Val = ( checkRepeatLight.IsChecked == true );
			AirListManager.Instance.UpdateAll();
		}

		private void checkRepeatWarn_Click( object sender, RoutedEventArgs e )
		{
			Sets.RepeatWarning.Val = ( checkRepeatWarn.IsChecked == true );
			AirListManager.Instance.UpdateAll();
		}

		private void checkPlayedLight_Click( object sender, RoutedEventArgs e )
		{
			Sets.PlayedHighlight.Val = ( checkPlayedLight.IsChecked == true );
			AirListManager.Instance.UpdateAll();
		}

		private void checkPlayedWarn_Click( object sender, RoutedEventArgs e )
		{
			Sets.PlayedWarning.Val = ( checkPlayedWarn.IsChecked == true );
			AirListManager.Instance.UpdateAll();
		}

		private void checkConnect_Click( object sender, RoutedEventArgs e )
		{
			Sets.InitOnStart.Val = ( checkConnect.IsChecked == true );

			// Clearing the option does not disconnect; only turning it on connects.
			if ( Sets.InitOnStart.Val )  SetConnected();
		}


		private void buttonRefresh_Click( object sender, RoutedEventArgs e )
		{
			SetConnected();
		}
		private void SetConnected()
		{
			Connected = true;
			buttonRefresh.IsEnabled = false;
			RpmManager.Instance.OpenAll();
			ShowList();
			AirListManager.Instance.CheckState(false);
			MainPartFiles.Instance.RefreshAll( true,false );
		}

		private void buttonBrowse_Click( object sender, RoutedEventArgs e )
		{
			string name = Shell32.BrowseForComputer(SettingWindow.Info.Instance);
			if (name == null) return;

			textAdd.Text = name;
		}

		private void textAdd_TextChanged( object sender, TextChangedEventArgs e )
		{
			buttonAdd.IsEnabled = !textAdd.Text.IsEmpty();
		}

		private void buttonAdd_Click( object sender, RoutedEventArgs e )
		{
			RpmList a = RpmManager.Instance.Add(textAdd.Text,true);
			// If Add returns null, no item is added, but the box is still cleared and both
			// refreshes still run.
			if (a != null)
			{
				a.Open();
				listServers.Items.Add(new RpmItem(a));
			}

			// Clearing the text fires TextChanged, which re-evaluates buttonAdd.
			textAdd.Text = null;
			AirListManager.Instance.CheckState(false);
			MainPartFiles.Instance.RefreshAll( true, false );
		}
	}
}
