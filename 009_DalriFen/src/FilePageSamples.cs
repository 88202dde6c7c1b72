/*
 * Shows a list of page items in a grid with sortable column headers and passes user actions on to
 * an owner. FileList hosts the GridList listFiles, whose rows are FileListRow controls created on
 * demand. Fill loads a PageItemList, and the sort column and direction are shown on the header
 * toggle buttons. Header clicks, typed text, selection changes and double clicks are raised as
 * events. While Fill or SetSelected change the list, CanInput is cleared so that changes made by
 * code are not reported back. Update repaints only the indices queued in the list's Update
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;

using Common;
using EvveVex;

namespace DalriFen
{
	//------------------------------------------------------------------------
	/// FileList

	public partial class FileList : UserControl, IComponentConnector
	{
		string _SortAttr;
		bool _SortReverse;
		/// <summary>
		/// False while Fill or SetSelected change the list, so the text input and selection
		/// handlers return early and raise nothing.
		/// </summary>
		bool CanInput;

		private PageItemList List;

		public event Action SortChanged;
		public event Action SelectedChanged;
		public event Action DoubleClick;
		public event Action<string> ListTextInput;

		public FileList()
		{
			InitializeComponent();
		}

		// Create GridList ControlItem
		private void listFiles_CreateItemControl(GridList.ItemControlValue obj)
		{
			// The GridList calls this whenever it needs a row control; each row is a FileListRow
			// that receives its data later through Update.
			obj.Value = new FileListRow();
		}

		//----------------------------------------------------------------------

		public void ShowButtons(bool rpm, bool clip)
		{
			// With rpm true, the start, finish, logo, titles and lock columns show and the date
			// columns hide. With rpm false and clip true, the date, mark-in, mark-out and full
			// duration columns show instead.
			var visi = rpm ? Visibility.Visible : Visibility.Collapsed;
			siteStart.Visibility = visi;
			siteFinish.Visibility = visi;
			buttonLogo.Visibility = visi;
			buttonTitles.Visibility = visi;
			buttonLock.Visibility = visi;

			visi = !rpm ? Visibility.Visible : Visibility.Collapsed;
			siteCreated.Visibility = visi;
			siteModified.Visibility = visi;

			visi = !rpm && clip ? Visibility.Visible : Visibility.Collapsed;
			siteMarkIn.Visibility = visi;
			siteMarkOut.Visibility = visi;
			siteFullDuration.Visibility = visi;
		}

		public void Fill(PageItemList list)
		{
			// Guards SetItems so that selection changes caused by refilling do not raise
			// SelectedChanged.
			CanInput = false;
			List = list;
			listFiles.SetItems(List, 0);
			CanInput = true;
		}

		private void SetButton(ToggleButton b)
		{
			// The button whose Tag equals SortAttr gets true for reverse and false for ascending;
			// every other button gets null, so it shows no sort.
			b.IsChecked = (string)b.Tag == SortAttr ? (bool?)SortReverse : null;
		}
		public void SetSort(string attr, bool reverse)
		{
			// Only stores the state and refreshes the buttons; SortChanged is raised only by a
			// header click.
			_SortAttr = attr;
			_SortReverse = reverse;
			SetButton(buttonName);
			SetButton(buttonDuration);
			SetButton(buttonMarkIn);
			SetButton(buttonMarkOut);
			SetButton(buttonFullDuration);
			SetButton(buttonStart);
			SetButton(buttonFinish);
			SetButton(buttonLogo);
			SetButton(buttonTitles);
			SetButton(buttonLock);
			SetButton(buttonCreated);
			SetButton(buttonModified);
		}

		public string SortAttr
		{
			get
			{
				return _SortAttr;
			}
		}
		public bool SortReverse
		{
			get
			{
				return _SortReverse;
			}
		}

		// External set selection
		public void SetSelected(int index)
		{
			CanInput = false;
			listFiles.SelectedIndex = index;
			// A negative index clears the selection without scrolling; focus moves to the item
			// only if keyboard focus is already inside the list.
			if (index >= 0) listFiles.ViewItem(index);
			if (listFiles.IsKeyboardFocusWithin)
				listFiles.ListBox.FocusItem(index);
			CanInput = true;
		}

		public void Update()
		{
			// Each queued index is marked with mask -1 before one UpdateItems call. The queue is
			// then cleared so the next Update does not repaint those rows again.
			foreach (int i in List.Update)
				listFiles.MarkItem(i, -1);
			listFiles.UpdateItems();
			List.Update.Clear();
		}

		//-------------------------------------------------------------------- 
		// Header buttons

		private void buttonName_Click(object sender, RoutedEventArgs e)
		{
			// Shared handler for all header buttons: Tag names the attribute, and IsChecked true
			// after the toggle means reverse, while false or null means ascending. SetSort then
			// resets the other buttons to null.
			var b = (ToggleButton)sender;
			string attr = (string)b.Tag;
			bool desc = b.IsChecked == true;
			SetSort(attr, desc);
			if (SortChanged != null) SortChanged();
		}

		//-------------------------------------------------------------------- 
		// List events

		private void listFiles_ListBoxTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!CanInput) return;
			// Typed text is marked handled and forwarded to the owner instead of reaching the list
			// box.
			e.Handled = true;
			if (ListTextInput != null) ListTextInput(e.Text);
		}

		private void listFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!CanInput) return;
			if (SelectedChanged != null) SelectedChanged();
		}

		private void listFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Not gated by CanInput, unlike the other list events.
			if (DoubleClick != null) DoubleClick();
		}
	}

	//--------------------------------------------------------------------

	public class FileListRow : WidthsPanel, GridList.IItemControl
	{
		/// <summary>
		/// One public label per column, added to the panel's Children in declaration order.
		/// </summary>
		public Label labelIcon;
		public Label labelName;
		public Label labelDuration;
		public Label labelMarkIn;
		public Label labelMarkOut;
		public Label labelFullDuration;
		public Label labelStart;
		public Label labelFinish;
		public Label labelLogo;
		public Label labelTitle;
		public Label labelLock;
		public Label labelCreated;
		public Label labelModified;

		/// <summary>
		/// The item last passed to Update; null leaves an empty row.
		/// </summary>
		PageItem Item;

		public FileListRow()
		{
			labelIcon = new Label() { BorderThickness = new Thickness(0), Padding = new Thickness(0), HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
			// The image columns get a 20 by 20 image, no padding and centring.
			Rich.SetImageWidth(labelIcon, 20);
			Rich.SetImageHeight(labelIcon, 20);
			Children.Add(labelIcon);

			labelName = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelName);

			labelDuration = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelDuration);

			labelMarkIn = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelMarkIn);

			labelMarkOut = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelMarkOut);

			labelFullDuration = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelFullDuration);

			labelStart = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelStart);

			labelFinish = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelFinish);

			labelLogo = new Label() { BorderThickness = new Thickness(0), Padding = new Thickness(0), HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
			Rich.SetImageWidth(labelLogo, 20);
			Rich.SetImageHeight(labelLogo, 20);
			Children.Add(labelLogo);

			labelTitle = new Label() { BorderThickness = new Thickness(0), Padding = new Thickness(0), HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
			Rich.SetImageWidth(labelTitle, 20);
			Rich.SetImageHeight(labelTitle, 20);
			Children.Add(labelTitle);

			labelLock = new Label() { BorderThickness = new Thickness(0), Padding = new Thickness(0), HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
			Rich.SetImageWidth(labelLock, 20);
			Rich.SetImageHeight(labelLock, 20);
			Children.Add(labelLock);

			labelCreated = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelCreated);

			labelModified = new Label() { BorderThickness = new Thickness(0) };
			Children.Add(labelModified);

			// Keeps the row tooltip open for 30 seconds and places it below the row.
			ToolTipService.SetShowDuration(this, 30000);
			ToolTipService.SetPlacement(this, System.Windows.Controls.Primitives.PlacementMode.Bottom);

			Focusable = true;
		}

		public void Update(int index, object item, int mask)
		{
			Item = (PageItem)item;

			Rich.SetImageContent(labelIcon, Item == null ? null : Item.Icon);

			labelName.Content = Item == null ? null : (object)Item.Name;

			// Shows "?" when there is no item or Checked is false, nothing for Picture or Schedule
			// files, and otherwise the duration as a timecode.
			labelDuration.Content =
				Item == null || Item.Checked == false ? "?" :
				Item.File != null && (Item.File.Type == FileTypeEnum.Picture || Item.File.Type == FileTypeEnum.Schedule) ? null :
				Timecode.MakeTime(Item.Duration, 0);

			// The tooltip exists only for items that have a File.
			ToolTip = Item == null || Item.File == null ? null : ExTooltip.Make(Item.File.ExTooltip());

			// For a null item only the icon, name, duration and tooltip are cleared; the other
			// labels keep their content and visibility from the previous item.
			if (Item == null) return;

			////////

			var visi = Item.Rpm == null ? Visibility.Collapsed : Visibility.Visible;
			// Columns are hidden per row: the Rpm columns when Rpm is null, the dates without a
			// File, and the clip columns unless Clip is set.
			labelStart.Visibility = visi;
			labelFinish.Visibility = visi;
			labelLogo.Visibility = visi;
			labelTitle.Visibility = visi;
			labelLock.Visibility = visi;

			visi = Item.File == null ? Visibility.Collapsed : Visibility.Visible;
			labelCreated.Visibility = visi;
			labelModified.Visibility = visi;

			visi = Item.Clip ? Visibility.Visible : Visibility.Collapsed;
			labelMarkIn.Visibility = visi;
			labelMarkOut.Visibility = visi;
			labelFullDuration.Visibility = visi;

			////////

			if (Item.Rpm != null)
			{
				// Labels of hidden columns are not refreshed, so they keep earlier content while
				// collapsed.
				labelStart.Content = Item.Start;
				labelFinish.Content = Item.Finish;

				Rich.SetImageContent(labelLogo, AirIcons.LogoIcon(Item.Rpm));
				Rich.SetImageContent(labelTitle, AirIcons.TitleIcon(Item.Rpm));
				Rich.SetImageContent(labelLock, AirIcons.LockIcon(Item.Rpm));
			}
			if (Item.File != null)
			{
				labelCreated.Content = SetsTime.DateTimeString(Item.Created);
				labelModified.Content = SetsTime.DateTimeString(Item.Modified);
			}
			if (Item.Clip)
			{
				labelMarkIn.Content = Timecode.MakeTime(Item.MarkIn, 0);
				labelMarkOut.Content = Timecode.MakeTime(Item.MarkOut, 0);
				labelFullDuration.Content = Timecode.MakeTime(Item.FullDuration, 0);
			}
		}

		/// <summary>
		/// Explicit interface implementation that forwards the column widths from the GridList to
		/// WidthsPanel.
		/// </summary>
		void GridList.IItemControl.SetWidths(double[] widths) { base.SetWidths(widths); }
	}
}
