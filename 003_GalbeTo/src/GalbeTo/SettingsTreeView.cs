/*
 * Drives the settings navigation list: fixed general entries, then channel items inserted before
 * itemFiles, then group, file and format items rebuilt after it. Selecting an item, from the UI or
 * through the public Select methods, routes to the matching Show method on the shared
 * SettingsPropView instance. CanInput stops the programmatic selection change from being handled a
 * second time by the SelectionChanged handler.
 */
using Common;
using EvveVex;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GalbeTo
{
	public partial class SettingsTreeView : UserControl
	{
		public static TransString TypeTitle = "#Settings content";
		public static ViewSaveInfo<SettingsTreeView> Info = new ViewSaveInfo<SettingsTreeView>(null, SettingsWindow.Info) { PositionPane = "Left" };
		
		bool CanInput = true;

		public SettingsTreeView()
		{
			InitializeComponent();
		}

		void ShowTitle(ListBoxItem item)
		{
			// The Tag is tested as a ChannelView first and then as a FileAndFormat; other tags
			// leave the content unchanged.
			var tag = item.Tag;
			if (tag.DoIf<ChannelView>(t => { item.Content = t.SaveInfo.Str; })) return;
			if (tag.DoIf<FileAndFormat>(t => { item.Content = t.TreeTitle; })) return;
		}

		void SelectItem(ListBoxItem item)
		{
			// Setting SelectedItem raises SelectionChanged, and clearing CanInput makes that
			// handler return early instead of re-entering SelectItem.
			CanInput = false;
			listPanel.SelectedItem = item;
			var prop = SettingsPropView.Info.Instance;
			if ((item == null)) prop.ShowNone();
			else if ((item == itemPreview)) prop.ShowGeneralPreview();
			else if ((item == itemGeneralFiles)) prop.ShowGeneralFiles();
			else if ((item == itemGeneralChannels)) prop.ShowGeneralChannels();
			else if ((item == itemGpi)) prop.ShowGeneralGpi();
			else if ((item == itemGeneralExternal)) prop.ShowGeneralExternal();
			else if (item.Tag.DoIf<ChannelView>(t => { prop.ShowChannel(item); })) { }
			else if (item.Tag.DoIf<FileAndFormat>(t => { prop.ShowFile(item); FilesView.SelectGroup(t.Group); })) { }
			CanInput = true;
		}

		public void SelectChannel(ChannelView view)
		{
			SelectItem(listPanel.Items.Cast<ListBoxItem>().FirstOrDefault(t => (t.Tag == view)));
		}

		public void SelectFormat(FileAndFormat ff)
		{
			SelectItem(listPanel.Items.Cast<ListBoxItem>().FirstOrDefault(t => ((t.Tag is FileAndFormat) && ((FileAndFormat)t.Tag).Equals(ff))));
		}

		public void AddChannel(ChannelView view, bool select = true)
		{
			var item = new ListBoxItem() { Tag = view, Margin = new Thickness(20, 0, 0, 0) };
			ShowTitle(item);
			// New channels go just before the Files header, so they stay after the fixed general
			// entries and any earlier channels.
			var i = listPanel.Items.IndexOf(itemFiles);
			listPanel.Items.Insert(i, item);
			if (select) SelectItem(item);
		}

		public void RemoveChannel(ChannelView view)
		{
			ListBoxItem prevItem = null;
			foreach (ListBoxItem it in listPanel.Items.Cast<ListBoxItem>())
			{
				if ((it.Tag == view))
				{
					listPanel.Items.Remove(it);
					// After a removal the preceding item is selected; when the removed item was
					// first, the property view is told to hide it instead.
					if ((prevItem != null)) SelectChannel((ChannelView)prevItem.Tag);
					else SettingsPropView.Info.Instance.HideChannel(it);
					// The loop stops right after Remove, so the modified collection is never
					// iterated again.
					break;
				}
				prevItem = it;
			}
		}

		public void RefreshFiles()
		{
			// The selected Tag is kept so that, after the rebuild, the same file or format can be
			// found again by Equals.
			var o = (listPanel.SelectedItem == null ? null : ((ListBoxItem)listPanel.SelectedItem).Tag);
			int i = listPanel.Items.IndexOf(itemFiles);
			// Everything after the Files header is removed from the end backward, so indexes stay
			// valid while removing.
			for (int ii = (listPanel.Items.Count - 1); (ii > i); ii -= 1) listPanel.Items.RemoveAt(ii);
			foreach (var group in SettingsSaveInfo.Instance.Groups)
			{
				AddFileOrFormat(new FileAndFormat(group, null, null));
				foreach (var file in group)
				{
					AddFileOrFormat(new FileAndFormat(group, file, null));
					foreach (var format in file)
					{
						AddFileOrFormat(new FileAndFormat(group, file, format));
					}
				}
			}
			if (!(o is FileAndFormat)) return;
			SelectFormat((FileAndFormat)o);
		}

		public void AddFileOrFormat(FileAndFormat ff)
		{
			var item = new ListBoxItem() { Tag = ff };
			if (ff.IsFile) item.SetResourceReference(ListBoxItem.BackgroundProperty, "Brush_BackgroundShadow");
			ShowTitle(item);
			// Indent 20 marks a group, 40 a file, 60 a format. File rows get the shadow background
			// and cannot take focus.
			item.Margin = new Thickness(ff.IsGroup ? 20 : ff.IsFile ? 40 : 60, 0, 0, 0);
			item.Focusable = !ff.IsFile;
			listPanel.Items.Add(item);
		}

		public void SelectNone() { SelectItem(null); }
		public void SelectGeneralExternal() { SelectItem(itemGeneralExternal); }
		public void SelectGeneralChannels() { SelectItem(itemGeneralChannels); }
		public void SelectGeneralFiles() { SelectItem(itemGeneralFiles); }
		public void SelectGeneralPreview() { SelectItem(itemPreview); }
		public void SelectGeneralGpi() { SelectItem(itemGpi); }

		public void UpdateItems()
		{
			foreach (ListBoxItem item in listPanel.Items.Cast<ListBoxItem>())
			{
				ShowTitle(item);
			}
		}

		private void listPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!CanInput) return;
			// A null selection is ignored, so clearing the list selection leaves the property view
			// unchanged.
			if (listPanel.SelectedItem == null) return;
			SettingsPropView.Info.Show();
			SelectItem((ListBoxItem)listPanel.SelectedItem);
		}


	}
}
