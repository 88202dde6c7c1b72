/*
 * Property page for the general file settings, tied to the static Info object. ShowProps fills the
 * folder list and the controls, and CanInput is false while the code sets controls, so selection
 * handlers skip those changes. Each subfolder/prefix pair, for channels and for files, keeps at
 * least one option on: turning one off forces the other on. Most edits then call
 * ChannelsView.UpdateFileNames. While MainWindow.NoSettings is true, the options are disabled and
 * folders that channels use can't be changed.
 */
namespace GalbeTo
{
	using Common;
	using EvveVex;
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Media = System.Windows.Media;
	#region GeneralFiles.xaml
	public partial class PropGeneralFiles : UserControl
	{
		/// <summary>
		/// A static field is set once, when the class is first used, so it keeps the Files object
		/// that existed at that moment.
		/// </summary>
		static GeneralFilesInfo Info = SettingsSaveInfo.Instance.General.Files;

		static TransString Title = "#General file settings";
		
		bool CanInput;
		
		public PropGeneralFiles( )
		{
			InitializeComponent( );
		}

		public void ShowProps( )
		{
			CanInput = false;
			if ( Visibility == Visibility.Visible ) SettingsPropView.Info.Instance.SetTitle( Title );
			// The selection is saved before the list is cleared and is restored, clamped, by
			// SetSelected at the end.
			int selection = listFolders.SelectedIndex;
			listFolders.Items.Clear( );
			int i = 0;
			foreach ( var item in Info.Folders )
			{
				listFolders.Items.Add( new ListBoxItem( ) {
					Content = item.Str.Without( '\\' ),
					ToolTip = SettingsSaveInfo.Instance.FolderChannels( i )
				} );
				i++;
			}
			// Applies the pair rule to loaded values before they are shown, so saved data with
			// both options off shows the prefix as on.
			if ( !Info.ChannelSubfolder.Val ) Info.ChannelPrefix.Val = true;
			if ( !Info.FileSubfolder.Val ) Info.FilePrefix.Val = true;
			checkChannelSubfolder.IsChecked = Info.ChannelSubfolder.Val;
			checkFileSubfolder.IsChecked = Info.FileSubfolder.Val;
			checkChannelPrefix.IsChecked = Info.ChannelPrefix.Val;
			checkFilePrefix.IsChecked = Info.FilePrefix.Val;
			checkWriteEdl.IsChecked = Info.WriteEdl.Val;
			ShowSplit( );
			textSplitDuration.Text = Info.SplitDuration.Val.SecString( );
			comboSeparateWav.SelectedIndex = Info.WavMode.Index;
			// nolock is true when settings may be edited.
			bool nolock = ! MainWindow.NoSettings;
			checkChannelSubfolder.IsEnabled = nolock;
			checkChannelPrefix.IsEnabled = nolock;
			checkFileSubfolder.IsEnabled = nolock;
			checkFilePrefix.IsEnabled = nolock;
			checkWriteEdl.IsEnabled = nolock;
			textEdlFolder.Text = Info.EdlRoot( ).Without( '\\' );
			comboSeparateWav.IsEnabled = nolock;
			CanInput = true;
			SetSelected( selection );
		}

		/// <summary>
		/// Clamps index to the folder range (3 folders: -1 becomes 0 and 5 becomes 2) and selects
		/// it. Change is allowed when no channel uses the folder or settings are not locked. Remove
		/// needs an unused folder and at least two folders, so this button can't empty the list.
		/// </summary>
		void SetSelected( int index )
		{
			CanInput = false;
			index = index.Limit( 0, Info.Folders.Count - 1 );
			bool nolock = MainWindow.NoSettings;
			bool noactive = SettingsSaveInfo.Instance.FolderChannels( index ).IsEmpty( );
			buttonChange.IsEnabled = noactive || !nolock;
			buttonRemove.IsEnabled = noactive && ( Info.Folders.Count > 1 );
			listFolders.SelectedIndex = index;
			( (ListBoxItem)listFolders.Items[ index ] ).BringIntoView( );
			CanInput = true;
		}

		void ShowSplit( )
		{
			bool nolock = !MainWindow.NoSettings;
			checkSplitByTime.IsEnabled = nolock;
			checkSplitByTime.IsChecked = Info.SplitByTime.Val;
			textSplitDuration.IsReadOnly = !Info.SplitByTime.Val||!nolock;
		}

		/// <summary>
		/// Unticking the channel subfolder forces the channel prefix on; checkChannelPrefix_Click
		/// does the reverse, and the file pair works the same way.
		/// </summary>
		private void checkChannelSubfolder_Click( object sender, RoutedEventArgs e )
		{
			Info.ChannelSubfolder.Val = ( checkChannelSubfolder.IsChecked == true );
			if ( !Info.ChannelSubfolder.Val )
			{
				checkChannelPrefix.IsChecked = Info.ChannelPrefix.Val = true;
			}
			ChannelsView.UpdateFileNames( );
		}

		private void checkFileSubfolder_Click( object sender, RoutedEventArgs e )
		{
			Info.FileSubfolder.Val = ( checkFileSubfolder.IsChecked == true );
			if ( !Info.FileSubfolder.Val )
			{
				checkFilePrefix.IsChecked = Info.FilePrefix.Val = true;
			}
			ChannelsView.UpdateFileNames( );
		}

		private void checkChannelPrefix_Click( object sender, RoutedEventArgs e )
		{
			Info.ChannelPrefix.Val = ( checkChannelPrefix.IsChecked == true );
			if ( !Info.ChannelPrefix.Val )
			{
				checkChannelSubfolder.IsChecked = Info.ChannelSubfolder.Val = true;
			}
			ChannelsView.UpdateFileNames( );
		}

		private void checkFilePrefix_Click( object sender, RoutedEventArgs e )
		{
			Info.FilePrefix.Val = ( checkFilePrefix.IsChecked == true );
			if ( !Info.FilePrefix.Val )
			{
				checkFileSubfolder.IsChecked = Info.FileSubfolder.Val = true;
			}
			ChannelsView.UpdateFileNames( );
		}

		private void checkWriteEdl_Click( object sender, RoutedEventArgs e )
		{
			Info.WriteEdl.Val = ( checkWriteEdl.IsChecked == true );
			ChannelsView.UpdateFileNames( );
		}

		private void checkSplitByTime_Click( object sender, RoutedEventArgs e )
		{
			Info.SplitByTime.Val = ( checkSplitByTime.IsChecked == true );
			ShowSplit( );
			ChannelsView.UpdateFileNames( );
		}

		/// <summary>
		/// Parses the text, falling back to the previous duration, and clamps it to between 10
		/// seconds and 24 hours. The text is then rewritten in the normalized form, with input
		/// suppressed while doing so.
		/// </summary>
		private void textSplitDuration_LostFocus( object sender, RoutedEventArgs e )
		{
			Info.SplitDuration.Val = textSplitDuration.Text.ToTimeSpan( Info.SplitDuration.Val ).Limit( TimeSpan.FromSeconds( 10 ), TimeSpan.FromHours( 24 ) );
			CanInput = false;
			textSplitDuration.Text = Info.SplitDuration.Val.SecString( );
			CanInput = true;
		}

		/// <summary>
		/// A WAV mode change refreshes the files view, not the channel file names.
		/// </summary>
		private void comboSeparateWav_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if ( !CanInput ) return;
			Info.WavMode.Index = comboSeparateWav.SelectedIndex;
			FilesView.UpdateFiles( );
		}
		private void buttonOpenFolder_Click( object sender, RoutedEventArgs e )
		{
			PathInfo.OpenFolder( SettingsSaveInfo.Instance.General.Files.GetFolder( ) );
		}

		private void listFolders_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if ( !CanInput ) return;
			SetSelected( listFolders.SelectedIndex );
		}

		/// <summary>
		/// The folder dialog starts at the current folder, and cancelling changes nothing. The
		/// chosen folder becomes the current Folder, is appended and then selected.
		/// </summary>
		private void buttonAdd_Click( object sender, RoutedEventArgs e )
		{
			string folder = Info.GetFolder( );
			if ( !FolderBrowserDialog.Show( ref folder ) ) return;
			Info.Folder.Str = folder;
			Info.Folders.Add( new Item( ) { Str = folder } );
			listFolders.Items.Add( new ListBoxItem( ) { Content = folder.Without( '\\' ) } );
			SetSelected( Info.Folders.Count - 1 );
			DrivesView.UpdateList( );
			textEdlFolder.Text = Info.EdlRoot( ).Without( '\\' );
		}

		/// <summary>
		/// Replaces the selected folder's path in place and updates its list text, file names and
		/// EDL root; with no valid selection it does nothing.
		/// </summary>
		private void buttonChange_Click( object sender, RoutedEventArgs e )
		{
			int selection = listFolders.SelectedIndex;
			if ( selection < 0 || selection >= Info.Folders.Count ) return;
			string folder = Info.Folders[ selection ].Str;
			if ( !FolderBrowserDialog.Show( ref folder ) ) return;
			Info.Folders[ selection ].Str = folder;
			( (ListBoxItem)listFolders.Items[ selection ] ).Content = folder.Without( '\\' );
			ChannelsView.UpdateFileNames( );
			textEdlFolder.Text = Info.EdlRoot( ).Without( '\\' );
		}

		private void buttonOpen_Click( object sender, RoutedEventArgs e )
		{
			int selection = listFolders.SelectedIndex;
			if ( selection < 0 || selection >= Info.Folders.Count ) return;
			PathInfo.OpenFolder( Info.Folders[ selection ].Str );
		}

		/// <summary>
		/// Removal goes through SettingsSaveInfo.Instance.RemoveFolder, not Info.Folders directly.
		/// Re-selecting the same index then clamps it: removing index 2 of 3 selects the new last
		/// item, index 1.
		/// </summary>
		private void buttonRemove_Click( object sender, RoutedEventArgs e )
		{
			int selection = listFolders.SelectedIndex;
			if ( selection < 0 || selection >= Info.Folders.Count ) return;
			SettingsSaveInfo.Instance.RemoveFolder( selection );
			// Now Info.Folders doesn't contain folder #selection
			listFolders.Items.RemoveAt( selection );
			SetSelected( selection );
			DrivesView.UpdateList( );
			textEdlFolder.Text = Info.EdlRoot( ).Without( '\\' );
		}
	}
	#endregion
}
