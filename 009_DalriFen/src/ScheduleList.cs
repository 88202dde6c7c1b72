/*
 * Displays an AirItemList in the GridList listSchedule, with header buttons that report the list's
 * state and scroll to current, erroneous, warning or selected items. SetList must run first,
 * because every other method and handler uses ItemList.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media;

using EvveVex;

namespace DalriFen
{
	public partial class ScheduleList : UserControl, IComponentConnector
	{
		public AirItemList ItemList;
		bool CanInput;

		/// <summary>
		/// Default caption of the state button, restored whenever no error is found.
		/// </summary>
		private static TransString mState = (TransString)"#State";

		public ScheduleList()
		{
			InitializeComponent();
		}

		//--------------------------------------------------------------------

		public void SetList(AirItemList list)
		{
			ItemList = list;
			// The list gets the grid as its Control, then the grid is filled from the list.
			list.Control = listSchedule;
			listSchedule.SetItems(list, 0);

			list.EraseList(false);
		}

		// Create GridList ControlItem
		private void listSchedule_CreateItemControl(GridList.ItemControlValue obj)
		{
			// Each row is a ScheduleItem built with the current ItemList, so SetList must come
			// before rows are created.
			obj.Value = new ScheduleItem(ItemList);
		}

		public void ShowState()
		{
			bool err;
			bool warn;
			ItemList.CheckErrors(out err, out warn);

			// Errors turn the state button red and set its caption to "ERROR", while warnings turn
			// the length button yellow; a null background restores the default look.
			buttonState.Background = !err ? null : Brushes.Red;
			buttonState.Trans().Text = err ? (TransString)"ERROR" : mState;

			buttonLength.Background = !warn ? null : Brushes.Yellow;
		}

		public void ShowRun()
		{
			buttonCurrent.IsEnabled = ItemList.ActiveRun;
		}
		public void ShowEdit()
		{
			buttonSelection.IsEnabled = ItemList.ActiveEdit;
		}

		//-------------------------------------------------------------------- 
		// Header buttons

		private void buttonCurrent_Click(object sender, RoutedEventArgs e)
		{
			ItemList.SetVisibleCurrent();
		}

		private void buttonState_Click(object sender, RoutedEventArgs e)
		{
			ItemList.SetVisibleError();
		}

		private void buttonLength_Click(object sender, RoutedEventArgs e)
		{
			ItemList.SetVisibleWarning();
		}

		private void buttonSelection_Click(object sender, RoutedEventArgs e)
		{
			ItemList.SetVisibleSelected();
		}
	}
}
