/*
 * Hosts one ChannelView for each channel in the saved settings and keeps app-wide static lists of
 * those views, the capture views, the licenses and the busy inputs. Adding or removing a channel
 * changes the settings list, the grid, Views and the settings tree together, then calls CheckViews
 * to rebuild the derived lists. The static file methods pass each file change on to every channel
 * view. GetFile, GetFiles and GetError find run-time file entries across channels whose device is
 * working and whose format matches the file's input.
 */
namespace GalbeTo
{
	using Common;
	using EvveVex;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	#region ChannelsView.xaml
	public partial class ChannelsView : UserControl
	{
		// The share of this window
		public static TransString TypeTitle = "#Channels pane";
		/// <summary>
		/// Placement data for this pane, built with MainWindow.Info and docked at the "Top"
		/// position.
		/// </summary>
		public static ViewSaveInfo<ChannelsView> Info = new ViewSaveInfo<ChannelsView>( null, MainWindow.Info ) { PositionPane = "Top" };

		// Views for each channel, see also ChannelRunInfo for the run time channel information
		public static List<ChannelView> Views = new List<ChannelView>( );
		/// <summary>
		/// Derived from Views by CheckViews, which clears it and fills it again, so it is only
		/// current after that call.
		/// </summary>
		public static List<ChannelView> CaptureViews = new List<ChannelView>( );
		// License handling with attendant user interaction
		public static Licenses Licenses = new Licenses( );

		// List of locked inputs
		public static List<string> BusyInputs = new List<string>( );

		public ChannelsView( )
		{
			InitializeComponent( );
		}

		public void ShowProps( )
		{
			// Add channels from the current settings
			foreach ( var chain in SettingsSaveInfo.Instance.Channels )
			{
				AddChannelView( chain );
			}
			CheckViews( );
		}

		/// <summary>
		/// Builds and shows a view for settings that already exist; it never adds info to
		/// SettingsSaveInfo.Channels, so the caller must have done that (ShowProps reads from it,
		/// AddChannel adds to it first).
		/// </summary>
		public void AddChannelView( ChannelSaveInfo info )
		{
			ChannelView View = new ChannelView( );
			View.SaveInfo = info;
			Views.Add( View );
			GridViews.Children.Add( View );
			View.Show( );
			SettingsTreeView.Info.Instance.AddChannel( View, true );
		}

		/// <summary>
		/// Creates a new channel: the settings entry is added before the view is built, and
		/// CheckViews runs before the tree, files and property pane are refreshed.
		/// </summary>
		public void AddChannel( )
		{
			ChannelSaveInfo info = new ChannelSaveInfo( );
			info.SetName( null );
			SettingsSaveInfo.Instance.Channels.Add( info );
			AddChannelView( info );
			CheckViews( );
			SettingsTreeView.Info.Instance.RefreshFiles( );
			FilesView.UpdateFiles( );
			SettingsPropView.Info.Show( );
		}

		/// <summary>
		/// Undoes AddChannel: the view is closed before it leaves the grid and Views, and its save
		/// info is taken out of the settings too.
		/// </summary>
		public void RemoveChannel( ChannelView view )
		{
			view.Close( );
			GridViews.Children.Remove( view );
			Views.Remove( view );
			SettingsSaveInfo.Instance.Channels.Remove( view.SaveInfo );
			SettingsTreeView.Info.Instance.RemoveChannel( view );
			CheckViews( );
			FilesView.UpdateFiles( );
		}

		/// <summary>
		/// Rebuilds CaptureViews, Licenses and BusyInputs from empty by letting each view in Views
		/// add to them, then calls RemoveFree on Licenses and updates the main window's capture
		/// button; call it after any change to Views or channel settings.
		/// </summary>
		static public void CheckViews( )
		{
			CaptureViews.Clear( );
			Licenses.Clear( );
			BusyInputs.Clear( );
			foreach ( var view in Views )
			{
				view.CheckCapture( CaptureViews, Licenses, BusyInputs );
			}
			Licenses.RemoveFree( );
			MainWindow.Info.Instance.CheckCaptureButton( );
		}

		static public void UpdateFiles( )
		{
			foreach ( var channel in Views ) channel.UpdateFiles( );
		}

		static public void UpdateFile( FileFormatInfo info )
		{
			foreach ( var channel in Views ) channel.UpdateFile( info );
		}

		static public void AddFile( FileAndFormat ff )
		{
			foreach ( var channel in Views ) channel.AddFile( ff );
		}

		static public void RemoveFile( FileAndFormat ff )
		{
			foreach ( var channel in Views ) channel.RemoveFile( ff );
		}

		static public void UpdateFileNames( )
		{
			foreach ( var channel in Views ) channel.UpdateFileNames( );
		}

		/// <summary>
		/// Returns the first run-time file whose FormatInfo is the same object as info. Channels
		/// whose device is not OK, or whose format differs from info's input, are skipped. Returns
		/// null when nothing matches.
		/// </summary>
		public static ChannelRunInfo.FileRunInfo GetFile( FileFormatInfo info )
		{
			foreach ( var view in Views )
			{
				if ( !view.RunInfo.DeviceOk ) continue;
				if ( !info.Input.Val.Equals( InputFormat.From( view.RunInfo.Format ) ) ) continue;
				foreach ( var file in view.RunInfo.Files )
				{
					if ( file.FormatInfo == info ) return file;
				}
			}
			return null;
		}

		/// <summary>
		/// Lazy version of GetFile that yields every match; Views is read only when the result is
		/// enumerated.
		/// </summary>
		public static IEnumerable<ChannelRunInfo.FileRunInfo> GetFiles( FileFormatInfo info )
		{
			foreach ( var view in Views )
			{
				if ( !view.RunInfo.DeviceOk ) continue;
				if ( !info.Input.Val.Equals( InputFormat.From( view.RunInfo.Format ) ) ) continue;
				foreach ( var file in view.RunInfo.Files )
				{
					if ( file.FormatInfo == info ) yield return file;
				}
			}
		}
		/// <summary>
		/// Gives the error text of the first matching file that is in error, or null if none is in
		/// error or none match.
		/// </summary>
		public static string GetError( FileFormatInfo info )
		{
			foreach ( var file in GetFiles( info ) ) if ( file.IsError ) return file.ErrorText;
			return null;
		}
	}
	#endregion
}
