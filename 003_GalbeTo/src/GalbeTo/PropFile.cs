/*
 * Shows and edits one file entry of a group, taken as a FileAndFormat from the Tag of a tree item.
 * ShowProps fills the name and, for entries that are not plain files, shows the nested format
 * panel and one of two notes on whether the file is used. CanInput is cleared while the controls
 * are being filled. A name edit is stored through the file info and then the tree, files and
 * channels views are refreshed.
 */
using System.Windows;
using EvveVex;

namespace GalbeTo
{
	public partial class PropFile
	{
		/// <summary>
		/// {0} is the group name, {1} the file name and {2} the format's input value.
		/// </summary>
		private static TransString Title = "#Group {0}, file {1}, input {2}";

		// fields
		//------------------------------------------
		public FileAndFormat FF;
		public FileSaveInfo Info;
		private bool CanInput;
		
		// constructor
        //------------------------------------------
		public PropFile()
		{
			InitializeComponent();
		}

		// set item
		//------------------------------------------
		public void SetItem( System.Windows.Controls.ContentControl item )
		{
			FF = (FileAndFormat)item.Tag;
			Info = FF.File;
			ShowProps();
		}

		// get title
		//------------------------------------------
		private TransString GetTitle()
		{
			return Title.Format(FF.Group.Str, Info.Str, FF.Format.Input.Val.ToString());
		}

		// show props
		//------------------------------------------
		public void ShowProps()
		{
			CanInput = false;
			if (Visibility == Visibility.Visible)
			{
				SettingsPropView.Info.Instance.SetTitle(GetTitle());
			}
			textBoxName.Text = Info.Str;

			// Plain files have no format part to show.
			if (FF.IsFile)
			{
				propFormat.Visibility = Visibility.Collapsed;
			}
			else
			{
				propFormat.Visibility = Visibility.Visible;
				propFormat.Info = FF.Format;
				propFormat.ShowProps();

				// to individual files: show 'no file' text
				if (!SettingsSaveInfo.Instance.IsGroupUsed(FF.Group))
				{
					labelNoUse.Visibility = Visibility.Collapsed;
					labelNoUseGroup.Visibility = Visibility.Visible;
				}
				else
				{
					labelNoUse.Visibility = propFormat.FileOk ? Visibility.Collapsed : Visibility.Visible;
					labelNoUseGroup.Visibility = Visibility.Collapsed;
				}
			}
			// With NoSettings set the whole panel is disabled.
			IsEnabled = !MainWindow.NoSettings;
			CanInput = true;
		}

		// refresh fields
		//------------------------------------------
		public void Refresh()
		{
			// Does nothing until SetItem has set the file info.
			if (Info != null)
			{
				ShowProps();
			}
		}

		// name changed
		//------------------------------------------
		private void textBoxName_LostFocus( object sender, RoutedEventArgs e )
		{
			CanInput = false;
			// SetName also gets the group, and the box then shows the name as it was stored.
			Info.SetName(FF.Group, textBoxName.Text.Trim());
			textBoxName.Text = Info.Str;
			SettingsPropView.Info.Instance.SetTitle(GetTitle());
			SettingsTreeView.Info.Instance.UpdateItems();
			FilesView.UpdateFiles();
			ChannelsView.UpdateFiles();
			CanInput = true;
		}
	}
}
