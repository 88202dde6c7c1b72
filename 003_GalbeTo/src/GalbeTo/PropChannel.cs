/*
 * Edits one channel's saved settings in a property panel. SetItem takes a tree item whose Tag
 * holds a ChannelView, keeps that view and its SaveInfo, and ShowProps refills every control from
 * the info and from the global group, folder, input and GPI lists. CanInput is false while
 * ShowProps writes to the controls, so the selection handlers that fire during the refill return
 * at once instead of storing values back. Each handler writes the edited value into Info and then
 * tells the view and the other panels to update. IsCaptureEx decides whether the separate audio
 * input and the 64-bit affinity mask are offered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;
using DrateBex;

namespace GalbeTo
{
	public partial class PropChannel
	{
		/// <summary>
		/// {0} is filled with the channel name.
		/// </summary>
		private static TransString Title = "#Channel {0} settings";
		private static TransString NoTally = "#Not set";

		// fields
		//------------------------------------------
		private bool CanInput;
		public ChannelView View;
		public ChannelSaveInfo Info;
		public System.Windows.Controls.ContentControl TreeItem;

		// constructor
        //------------------------------------------
		public PropChannel()
		{
			InitializeComponent();
		}

		// set item
		//------------------------------------------
		public void SetItem( System.Windows.Controls.ContentControl item )
		{
			TreeItem = item;
			// The item's Tag must hold a ChannelView, or the cast throws.
			View = (ChannelView)item.Tag;
			Info = View.SaveInfo;
			ShowProps();
		}

		// show props
		//------------------------------------------
		public void ShowProps()
		{
			CanInput = false;
			// The panel title is only changed while this panel is showing.
			if (Visibility == Visibility.Visible)
			{
				SettingsPropView.Info.Instance.SetTitle(Title.Format(Info.Str));
			}
			textBoxName.Text = Info.Str;

			// fill group
			ItemList<GroupSaveInfo> list = SettingsSaveInfo.Instance.Groups;
			comboGroup.Items.Clear();
			foreach (GroupSaveInfo gr in list)
			{
				comboGroup.Items.Add(gr.Str);
				// The group is chosen by matching its name; if no group name matches, no index is
				// set in this loop.
				if (gr.Str == Info.Group.Str)
				{
					comboGroup.SelectedIndex = comboGroup.Items.Count - 1;
				}
			}

			// show folder
			ItemList<Item> fl = SettingsSaveInfo.Instance.General.Files.Folders;
			comboFolder.Items.Clear();
			foreach (Item fo in fl)
			{
				comboFolder.Items.Add(fo.Str.Without('\\'));
			}
			// The stored index is used directly as a position in the folder list just filled.
			comboFolder.SelectedIndex = Info.FolderIndex.Val;
			textBoxFolder.Text = SettingsSaveInfo.Instance.General.Files.ChannelFolder(Info);

			// capture mode
			bool mode_ex = View.RunInfo.IsCaptureEx;
			bool use_audio = Info.UseAudioInput.Val;

			// fill inputs
			comboBoxVideo.Items.Clear();
			comboBoxAudio.Items.Clear();
			// Each input goes into both lists as its own ComboBoxItem, because a WPF element can
			// have only one parent.
			foreach (FDExtFace.ObjectInfo fdo in FDExtFace.Instance.Inputs)
			{
				ComboBoxItem item;
				item = new ComboBoxItem();
				item.Content = fdo.FriendlyName;
				item.Tag = fdo;
				comboBoxVideo.Items.Add(item);

				item = new ComboBoxItem();
				item.Content = fdo.FriendlyName;
				item.Tag = fdo;
				comboBoxAudio.Items.Add(item);
			}
			comboBoxVideo.ShowText(Info.Input.Name.Str, true);
			// The second argument is true only when capture is in ex mode and the separate audio
			// input is turned on.
			comboBoxAudio.ShowText(Info.AudioInput.Name.Str, mode_ex && use_audio);

			// audio
			checkUseAudio.IsEnabled = mode_ex;
			checkUseAudio.IsChecked = mode_ex && use_audio;
			// Exactly one of the two audio info texts is visible, and ShowInfo writes into that
			// one.
			textAudioInfo.Visibility = mode_ex && use_audio ? Visibility.Hidden : Visibility.Visible;
			textSepAudioInfo.Visibility = mode_ex && use_audio ? Visibility.Visible : Visibility.Hidden;

			// fill tallies
			comboBoxTally.Items.Clear();
			// Entry 0 has no Tag; the tally handler turns a missing Tag into a null tally name.
			ComboBoxItem nitem = new ComboBoxItem();
			nitem.Trans().Text = NoTally;
			comboBoxTally.Items.Add(nitem);
			foreach (SLGPIFace.GPIInputBool input in SLGPIFace.Instance.InputBool)
			{
				nitem = new ComboBoxItem();
				nitem.Content = input.Name;
				nitem.Tag = input;
				comboBoxTally.Items.Add(nitem);
			}
			if (Info.Tally.Str.IsEmpty())
			{
				comboBoxTally.SelectedIndex = 0;
			}
			else
			{
				comboBoxTally.ShowText(Info.Tally.Str, true);
			}

			// show info
			ShowTally();

			// CPU
			comboBoxPriority.SelectedIndex = Info.CPU.Priority.Index;

			// affinity in 64-bit mode
			if ( mode_ex )
			{
				labelAffinity.Visibility = Visibility.Visible;
				checklistAffinity.Visibility = Visibility.Visible;
				buttonCpuAll.Visibility = Visibility.Visible;

				// An Affinity64 of 0 counts as not stored and falls back to the 32-bit Affinity
				// value, which then goes through CalculateActual to give the mask shown.
				long aff = Info.CPU.Affinity64.Val;
				if (aff == 0)
				{
					aff = Info.CPU.Affinity.Val;
				}
				long actual = CPUAffinity.CalculateActual(aff);

				// One checkbox per CPU, labelled from 1: with 4 CPUs the list shows CPU1 to CPU4.
				checklistAffinity.CheckCount = CPUAffinity.CPUCount;
				for (int i = 0; i < CPUAffinity.CPUCount; ++i)
				{
					checklistAffinity.List[i].Content = string.Format("CPU{0:d}", i + 1);
				}
				checklistAffinity.IsEnabledMask = CPUAffinity.SysMask;
				checklistAffinity.CheckMask = actual;
			}
			else
			// affinity in 32-bit mode
			if ( CPUAffinity.CPUCount <= 31 )
			{
				labelAffinity.Visibility = Visibility.Visible;
				checklistAffinity.Visibility = Visibility.Visible;
				buttonCpuAll.Visibility = Visibility.Visible;

				int actual = Info.CPU.Affinity.Actual;
				checklistAffinity.CheckCount = CPUAffinity.CPUCount;
				for (int i = 0; i < CPUAffinity.CPUCount; ++i)
				{
					checklistAffinity.List[i].Content = string.Format("CPU{0:d}", i + 1);
				}
				// Only the low 31 bits of the system mask are kept: a SysMask of 0xFF stays 0xFF.
				checklistAffinity.IsEnabledMask = (int)(CPUAffinity.SysMask & int.MaxValue);
				checklistAffinity.CheckMask = actual;
			}
			else
			// affinity not available
			{
				labelAffinity.Visibility = Visibility.Hidden;
				checklistAffinity.Visibility = Visibility.Hidden;
				buttonCpuAll.Visibility = Visibility.Hidden;
			}

			// enable controls
			bool canuse = !MainWindow.NoSettings;
			textBoxName.IsEnabled = canuse;
			comboBoxVideo.IsEnabled = canuse;
			comboBoxTally.IsEnabled = canuse;
			comboBoxPriority.IsEnabled = canuse;
			checklistAffinity.IsEnabled = canuse;
			comboBoxAudio.IsEnabled = canuse;
			checkUseAudio.IsEnabled = canuse;

			// Input is re-enabled before ShowInfo, which only writes info texts.
			CanInput = true;
			ShowInfo();
		}
		
		// show info
		//------------------------------------------
		public void ShowInfo()
		{
			View.RunInfo.ShowVideoInfo(textVideoInfo);
			bool mode_ex = View.RunInfo.IsCaptureEx;
			bool use_audio = Info.UseAudioInput.Val;
			// Audio info goes into the separate-audio text only when ex mode and the audio input
			// are both on.
			View.RunInfo.ShowAudioInfo(mode_ex && use_audio ? textSepAudioInfo : textAudioInfo);
		}

		// refresh fields
		//------------------------------------------
		public void Refresh()
		{
			// Does nothing until SetItem has given the panel a tree item.
			if (TreeItem != null)
			{
				ShowProps();
			}
		}
		
		// show tally
		//------------------------------------------
		public void ShowTally()
		{
			// The tally warning is hidden when the tally is valid or no tally name is set;
			// otherwise it shows the tally's ErrorText.
			if ( View.Tally.Valid || View.Tally.Name.IsEmpty() )
			{
				textTallyInfo.Visibility = Visibility.Collapsed;
			}
			else
			{
				textTallyInfo.Visibility = Visibility.Visible;
				textTallyInfo.Trans().Text = View.Tally.ErrorText;
			}
		}

		// update tally state
		//------------------------------------------
		public void UpdateTally( ChannelView view )
		{
			// Called with whichever view's tally changed; only the view shown here causes a
			// redraw.
			if (view == View)
			{
				ShowTally();
			}
		}

		// name changed
		//------------------------------------------
		private void textBoxName_LostFocus( object sender, RoutedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}

			// Blocks the other handlers while the name is applied and the controls are rewritten.
			CanInput = false;
			Info.SetName(textBoxName.Text.Trim());
			// The box is rewritten with the name as SetName stored it, then the title, tree label,
			// view and folder path follow it, since the folder path is built from the channel
			// info.
			textBoxName.Text = Info.Str;
			SettingsPropView.Info.Instance.SetTitle(Title.Format(Info.Str));
			TreeItem.Content = Info.Str;
			View.NameChanged();
			textBoxFolder.Text = SettingsSaveInfo.Instance.General.Files.ChannelFolder(Info);
			CanInput = true;
		}

		// group changed
		//------------------------------------------
		private void comboGroup_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}
			// The group is stored by its name, taken from the selected string.
			Info.Group.Str = (string)comboGroup.SelectedItem;
			// The view's files are updated first, then the files view is switched to the view's
			// group and the file lists are refreshed.
			View.UpdateFiles();
			FilesView.SelectGroup(View.RunInfo.Group);
			MainWindow.Info.Instance.CheckCaptureButton();
			FilesView.UpdateFiles();
			SettingsTreeView.Info.Instance.RefreshFiles();
		}

		// input changed
		//------------------------------------------
		private void comboBoxVideo_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}

			// A selection without a ComboBoxItem or without input info in its Tag leaves the
			// settings unchanged.
			ComboBoxItem cb_item = comboBoxVideo.SelectedItem as ComboBoxItem;
			if (cb_item == null)
			{
				return;
			}
			FDExtFace.ObjectInfo item = cb_item.Tag as FDExtFace.ObjectInfo;
			if (item == null)
			{
				return;
			}

			// Both names are stored; ShowProps reselects the input by its friendly name.
			Info.Input.Id.Str = item.UniqueName;
			Info.Input.Name.Str = item.FriendlyName;
			View.InputChanged();

			ChannelsView.CheckViews();
			View.RunInfo.ShowVideoInfo(textVideoInfo);
			FilesView.UpdateFiles();
			SettingsTreeView.Info.Instance.RefreshFiles();
		}

		// audio input changed
		//------------------------------------------
		private void comboBoxAudio_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}

			ComboBoxItem cb_item = comboBoxAudio.SelectedItem as ComboBoxItem;
			if (cb_item == null)
			{
				return;
			}
			FDExtFace.ObjectInfo item = cb_item.Tag as FDExtFace.ObjectInfo;
			if (item == null)
			{
				return;
			}

			Info.AudioInput.Id.Str = item.UniqueName;
			Info.AudioInput.Name.Str = item.FriendlyName;
			View.InputChanged();

			ChannelsView.CheckViews();
			View.RunInfo.ShowAudioInfo(textAudioInfo);
			FilesView.UpdateFiles();
			SettingsTreeView.Info.Instance.RefreshFiles();
		}

		// tally changed
		//------------------------------------------
		private void comboBoxTally_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}

			// The selected item is cast straight to ComboBoxItem; the "not set" entry has no tag,
			// so gpi is null and the tally name becomes null.
			SLGPIFace.GPIInputBool gpi = ((ComboBoxItem)comboBoxTally.SelectedItem).Tag as SLGPIFace.GPIInputBool;
			Info.Tally.Str = gpi == null ? null : gpi.Name;
			View.UpdateTally();
			ShowTally();
		}

		// priority changed
		//------------------------------------------
		private void comboBoxPriority_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}
			// Priority is stored by combo index, so the combo order has to match the priority
			// index order; the value is applied to the running view at once.
			Info.CPU.Priority.Index = comboBoxPriority.SelectedIndex;
			View.RunInfo.SetPriority(Info.CPU.Priority.Val);
		}

		// affinity changed
		//------------------------------------------
		private void checklistAffinity_AnyClick( object sender, EventArgs e )
		{
			long check = checklistAffinity.CheckMask;
			// An empty mask is replaced by 1, CPU1 only, and pushed back to the list, so at least
			// one CPU stays checked.
			if (check == 0)
			{
				check = 1;
				checklistAffinity.CheckMask = check;
			}

			if (View.RunInfo.IsCaptureEx)
			{
				// In ex mode CalculateStored combines the previously stored value with the new
				// mask before the mask is applied.
				Info.CPU.Affinity64.Val = CPUAffinity.CalculateStored(Info.CPU.Affinity64.Val, check);
				View.RunInfo.SetCPUAffinity64(check);
			}
			else
			{
				// In 32-bit mode bits above bit 30 are dropped, so the value fits a non-negative
				// int.
				check &= int.MaxValue;

				Info.CPU.Affinity.Actual = (int)check;
				View.RunInfo.SetCPUAffinity((uint)check);
			}
		}

		// open from folder
		//------------------------------------------
		private void buttonOpenFolder_Click(object sender, RoutedEventArgs e)
		{
			PathInfo.OpenFolder(SettingsSaveInfo.Instance.General.Files.ChannelFolder(Info));
		}

		// file folder changed
		//------------------------------------------
		private void comboFolder_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if (!CanInput)
			{
				return;
			}
			// Changing the folder changes this channel's folder path, so the channel file names
			// and the general files panel are refreshed.
			Info.FolderIndex.Val = comboFolder.SelectedIndex;
			textBoxFolder.Text = SettingsSaveInfo.Instance.General.Files.ChannelFolder(Info);
			ChannelsView.UpdateFileNames();
			SettingsPropView.Info.Instance.propGeneralFiles.ShowProps();
		}

		// use audio input
		//------------------------------------------
		private void CheckUseAudio_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is nullable; only true turns the audio input on.
			bool use_audio = checkUseAudio.IsChecked == true;
			Info.UseAudioInput.Val = use_audio;
			View.InputChanged();
			ChannelsView.CheckViews();

			// show info
			comboBoxAudio.ShowText(Info.AudioInput.Name.Str, use_audio);
			textAudioInfo.Visibility = use_audio ? Visibility.Hidden : Visibility.Visible;
			textSepAudioInfo.Visibility = use_audio ? Visibility.Visible : Visibility.Hidden;
			View.RunInfo.ShowAudioInfo(use_audio ? textSepAudioInfo : textAudioInfo);
			FilesView.UpdateFiles();
			SettingsTreeView.Info.Instance.RefreshFiles();
		}

		// select all cpu
		//------------------------------------------
		private void buttonCpuAll_Click(object sender, RoutedEventArgs e)
		{
			// Sets the low CPUCount bits: with 6 CPUs, (1 << 6) - 1 = 63, binary 111111, then the
			// affinity handler stores and applies it.
			long check = (((long)1) << CPUAffinity.CPUCount) - 1;
			checklistAffinity.CheckMask = check;
			checklistAffinity_AnyClick(null, null);
		}

		// enable/disable input inside one tally check combo list
		//------------------------------------------
		private void comboBoxTally_DropDownOpened(object sender, EventArgs e)
		{
			// Inputs already bound elsewhere are disabled, except the one this channel already
			// uses; the "not set" entry has no tag and is left as it is.
			foreach (ComboBoxItem cb in comboBoxTally.Items)
			{
				SLGPIFace.GPIInputBool item = cb.Tag as SLGPIFace.GPIInputBool;
				if (item != null)
				{
					cb.IsEnabled = !GPIBindName.IsUsed(item) || item.Name == Info.Tally.Str;
				}
			}
		}
	}
}
