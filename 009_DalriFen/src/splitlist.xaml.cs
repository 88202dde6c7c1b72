/*
 * Hosts the split preview, giving each row of listSchedule a SplitItem that refers back to this
 * control, and relays edits in the rows to the editor through the TrimChanged and NameChanged
 * events.
 */
using System;
using System.Collections.Generic;
using Common;
using EvveVex;

namespace DalriFen
	{
	///<summary>
	///Interaction logic for SplitList.xaml
	///</summary>
	public partial class SplitList : System.Windows.Controls.UserControl
		{
		bool CanInput = false;
		public List<AirItem> Items;

/******************/
		public SplitList()
			{
			InitializeComponent();
			}
/******************/
		private void listSchedule_CreateItemControl(GridList.ItemControlValue obj)
			{
			obj.Value = new SplitItem(this) { List = this };	
			}
/******************/
		public event Action<AirItem> TrimChanged;
		public event Action<AirItem> NameChanged;
		/// <summary>
		/// Raises the event only when a handler is attached.
		/// </summary>
		public void OnTrimChanged(AirItem item)
			{
			if(TrimChanged != null) TrimChanged(item);
			}
		public void OnNameChanged(AirItem item)
			{
			if(NameChanged != null) NameChanged(item);
			}
/******************/
		public void Update()
			{
			// Marks every row and refreshes them after item values change.
			listSchedule.MarkAllItems();
			listSchedule.UpdateItems();
			}
		}
	}
