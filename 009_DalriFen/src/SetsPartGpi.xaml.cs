/*
 * Edits GPI events, split across three tabs by event type: boolean, command and autodetect. Show
 * rebuilds the event list and the add-event menu for the current tab. Select loads the chosen
 * event into the property panel and shows only the fields that apply to its type. Edits are
 * written straight into the event's Sets, and most of them call RefreshChanges so the list manager
 * and file commands update. CanInput is lowered during programmatic updates so selection and text
 * handlers ignore changes the code itself makes.
 */
using System.Windows;
using System.Windows.Controls;
using Common;
using EvveVex;
using DrateBex;

namespace DalriFen
	{
	/// <summary>
	/// Interaction logic for SetsPartGpi.xaml
	/// </summary>
	public partial class SetsPartGpi : UserControl
		{
		#region Data

		/// <summary>
		/// False while lists, combos or text are filled in code. Handlers check it so those fills
		/// are not treated as user edits.
		/// </summary>
		bool CanInput;

		/// <summary>
		/// The selected list entry and its event. Both are null when nothing is selected, and the
		/// edit handlers use them without a null check.
		/// </summary>
		EventItem Item;
		GpiManager.Event Event;

		#endregion

		#region Init

		public SetsPartGpi ()
			{
			InitializeComponent ();

			MakeActions ();
			// CanInput is still false here, so setting the tab does not trigger a second Show
			// through tabEvents_SelectionChanged.
			tabEvents.SelectedIndex = 0;
			Show ();
			}

		public void Show ()
			{
			CanInput = false;
			listEvents.Items.Clear ();

			int tab = tabEvents.SelectedIndex;
			foreach ( var ev in GpiManager.Instance.Events )
				{
				// GpiTab returns -1 for types that are none of the three kinds, so such events
				// appear in no tab.
				if ( GpiTab ( ev.Sets.Type.Val ) == tab )
					listEvents.Items.Add ( new EventItem ( this , ev ) );
				}

			MakeMenu ( tab );
			Select ( 0 );
			}

		int GpiTab ( SLGPIFace.Types type )
			{
			// Tests run in order, so a type matching more than one kind goes to the first: bool 0,
			// command 1, autodetect 2.
			return
				type.IsBool () ? 0 :
				type.IsCommand () ? 1 :
				type.IsAutodetect () ? 2 :
				-1;
			}

		void MakeActions ()
			{
			comboAction.Items.Clear ();
			foreach ( SetsGpiAction a in GpiActions.Instance.Actions )
				{
				comboAction.Items.Add ( new ComboBoxItem () {Content=a.Title.Str,Tag=a} );
				}
			}

		void MakeMenu ( int tab )
			{
			menuAddEvent.Items.Clear ();

			foreach ( SLGPIFace.GPIInfo gpi in SLGPIFace.Instance.All )
				{
				if ( GpiTab ( gpi.Type ) == tab )
					{
					// A GPI already used by an event gets a disabled menu entry, so the menu
					// cannot add the same GPI twice.
					MenuItem menu = new MenuItem ()
						{
						Header=gpi.Name,
						IsEnabled = !GpiManager.Instance.GpiUsed ( gpi.Name ),
						Tag=gpi,
						Icon = gpi.Type.IsInput () ? SLOnAirIcons.Icons.SigIn1 : SLOnAirIcons.Icons.SigOut1
						};
					menu.Click += Menu_Click;
					menuAddEvent.Items.Add ( menu );
					}
				}

			buttonAddEvent.IsEnabled = menuAddEvent.Items.Count>0;
			}

		void Menu_Click ( object sender , RoutedEventArgs e )
			{
			MenuItem menu = (MenuItem)sender;
			// Disables the entry at once, matching what GpiUsed would report on the next MakeMenu.
			menu.IsEnabled = false;

			var ev = GpiManager.Instance.NewEvent ( (SLGPIFace.GPIInfo)menu.Tag );
			listEvents.Items.Add ( new EventItem ( this , ev ) );
			Select ( listEvents.Items.Count - 1 );
			RefreshChanges ();
			}

		void Select ( int index )
			{
			CanInput = false;

			// The index is passed through Minv with the last valid index. A negative result, as
			// with an empty list, leaves Item and Event null and hides every field.
			index = index.Minv ( listEvents.Items.Count-1 );
			listEvents.SelectedIndex = index;

			Item = index<0 ? null : (EventItem)listEvents.Items[index];
			Event = Item==null ? null : Item.Event;

			if ( Event==null )
				{
				// empty
				buttonProperties.IsEnabled = false;
				SetVis ( propAction , false );
				SetVis ( propActiveState , false );
				SetVis ( propLength , false );
				SetVis ( propTimeout , false );
				SetVis ( propTitleOn , false );
				SetVis ( propTitleOff , false );
				SetVis ( checkPulse , false );
				SetVis ( labelPulse , false );

				textTitle.IsEnabled = false;
				textTitle.Text = "";
				}
			else
				{
				// any
				AppTimer.DoOnce ( ()=>listEvents.ScrollIntoView(Item) );
				buttonProperties.IsEnabled = Event.Valid && Event.Gpi.CanEditProperties;

				SetsGpiEvent sets = Event.Sets;

				bool isout = sets.Type.Val.IsInput ();
				bool isbool = sets.Type.Val.IsBool ();
				bool isplss = isbool && !isout;
				bool iswait = isout && sets.Action.Str==GpiActions.Instance.WaitAction.Str;

				// Field rules: Action shows for types where IsInput is true and ActiveState for
				// bool types. Length, title on/off and pulse show for bool types that are not
				// input. Timeout shows only when the action equals the wait action.
				SetVis ( propAction , isout );
				SetVis ( propActiveState , isbool );

				SetVis ( propLength , isplss );
				SetVis ( propTimeout , iswait );
				SetVis ( propTitleOn , isplss );
				SetVis ( propTitleOff , isplss );
				SetVis ( checkPulse , isplss );
				SetVis ( labelPulse , isplss );

				comboActiveState.SelectedIndex = sets.ActiveState.Val.ToInt ();

				// Matches combo items by reference between the item's Tag and Event.Action.
				comboAction.SelectedIndex = comboAction.Items.FindIndex ( t=>((ComboBoxItem)t).Tag as SetsGpiAction==Event.Action );
				textLength.Text = sets.PulseMs.Val.ToIString ();
				textTimeout.Text = sets.TimeoutSec.Val.ToIString ();
				textTimeout.IsEnabled = isbool;

				checkPulse.IsChecked = sets.CmdPulse.Val;
				checkOn.IsChecked = sets.CmdOn.Val;
				checkOff.IsChecked = sets.CmdOff.Val;

				textTitle.Text = Event.Title;
				textTimeout.IsEnabled = isbool;
				textTitleOn.Text = sets.TitleOn.Str;
				textTitleOff.Text = sets.TitleOff.Str;
				textTitle.IsEnabled = !sets.Type.Val.IsAutodetect ();
				}

			// Each placeholder becomes visible only when all its paired fields are collapsed. For
			// example, propDummy1 shows when both propAction and propTitleOn are hidden.
			DummyVis ( propDummy1 , propAction , propTitleOn );
			DummyVis ( propDummy2 , propActiveState , null );
			DummyVis ( propDummy3 , propLength , propTimeout );
			DummyVis ( propDummy4 , propTitleOff , null );

			CanInput = true;
			}

		bool IsVis ( UIElement e )
			{
			return e.Visibility==Visibility.Visible;
			}

		void SetVis ( UIElement e , bool vis )
			{
			e.Visibility = vis ? Visibility.Visible : Visibility.Collapsed;
			}

		void DummyVis ( UIElement d , UIElement c1 , UIElement c2 )
			{
			SetVis ( d , !IsVis ( c1 ) && ( c2==null || !IsVis(c2) ) );
			}

		#endregion

		#region Callbacks

		// event item
		public void Remove ( EventItem item )
			{
			// The index is captured before removal so Select lands on the item that moves into the
			// same position, or on the new last item.
			int index = listEvents.Items.IndexOf ( item );
			listEvents.Items.Remove ( item );
			GpiManager.Instance.Remove ( item.Event );
			Select ( index );
			// Rebuilt so the removed event's GPI becomes available in the add menu again.
			MakeMenu ( tabEvents.SelectedIndex );
			RefreshChanges ();
			}

		#endregion

		#region Implementation

		void RefreshChanges ()
			{
			AirListManager.Instance.CheckState ( false );
			MainPartFiles.Instance.RefreshCommands ();
			}

		#endregion

		#region Event handlers

		// tabs
		private void tabEvents_SelectionChanged ( object sender , SelectionChangedEventArgs e )
			{
			if ( CanInput==false ) return;
			Show ();
			}

		// list box
		private void listEvents_SelectionChanged ( object sender , SelectionChangedEventArgs e )
			{
			if ( CanInput==false ) return;
			Select ( listEvents.SelectedIndex );
			}

		// button properties
		private void buttonProperties_Click ( object sender , RoutedEventArgs e )
			{
			// Reselecting reloads the panel with whatever the properties dialog changed.
			Event.EditProperties ( WindowHandle.GetHandle(SettingWindow.Info.Instance) );
			Select ( listEvents.SelectedIndex );
			RefreshChanges ();
			}

		// action manager
		private void comboAction_SelectionChanged ( object sender , SelectionChangedEventArgs e )
			{
			if ( CanInput==false ) return;

			SetsGpiAction action = ((ComboBoxItem)comboAction.SelectedItem).Tag as SetsGpiAction;
			// The action is stored by its Str; CheckAction is then run on the event.
			Event.Sets.Action.Str = action.Str;
			Event.CheckAction ();

			bool wait = action==GpiActions.Instance.WaitAction;

			// Toggles only the timeout field and its placeholder instead of running a full Select.
			SetVis ( propTimeout , wait );
			SetVis ( propDummy3 , !wait );

			RefreshChanges ();
			}

		private void textLength_LostFocus ( object sender , RoutedEventArgs e )
			{
			// Text that does not parse becomes 0 and the value is limited to 0..100000. For
			// example, "abc" gives 0 and "250000" gives 100000. The text box is then rewritten
			// with the stored value.
			Event.Sets.PulseMs.Val = textLength.Text.Trim()
				.ToIInt ( 0 )
				.Limit ( 0 , 100000 );
			textLength.Text = Event.Sets.PulseMs.Val.ToIString ();
			}

		private void textTimeout_LostFocus ( object sender , RoutedEventArgs e )
			{
			Event.Sets.TimeoutSec.Val = textTimeout.Text.Trim()
				.ToIInt ( 0 )
				.Limit ( 0 , 100000 );
			textTimeout.Text = Event.Sets.TimeoutSec.Val.ToIString ();
			RefreshChanges ();
			}

		private void checkPulse_Click ( object sender , RoutedEventArgs e )
			{
			Event.Sets.CmdPulse.Val = checkPulse.IsChecked==true;
			RefreshChanges ();
			}

		private void checkOn_Click ( object sender , RoutedEventArgs e )
			{
			Event.Sets.CmdOn.Val = checkOn.IsChecked==true;
			RefreshChanges ();
			}

		private void checkOff_Click ( object sender , RoutedEventArgs e )
			{
			Event.Sets.CmdOff.Val = checkOff.IsChecked==true;
			RefreshChanges ();
			}

		private void textTitle_TextChanged ( object sender , TextChangedEventArgs e )
			{
			if ( CanInput==false ) return;
			// Updates the list entry on every keystroke. The trimmed title is stored, while the
			// box keeps the raw text until focus is lost.
			Event.Title = textTitle.Text.Trim ();
			Item.Show ();
			}

		private void textTitle_LostFocus ( object sender , RoutedEventArgs e )
			{
			// Rewrites the box with the stored title while CanInput is false, so TextChanged does
			// not fire back into Event.Title.
			CanInput = false;
			textTitle.Text = Event.Title;
			CanInput = true;
			RefreshChanges ();
			}

		private void textTitleOn_LostFocus ( object sender , RoutedEventArgs e )
			{
			Event.Sets.TitleOn.Str = textTitleOn.Text.Trim();
			textTitleOn.Text = Event.Sets.TitleOn.Str;
			RefreshChanges ();
			}

		private void textTitleOff_LostFocus ( object sender , RoutedEventArgs e )
			{
			Event.Sets.TitleOff.Str = textTitleOff.Text.Trim();
			textTitleOff.Text = Event.Sets.TitleOff.Str;
			RefreshChanges ();
			}

		// button
		private void buttonActionEditor_Click ( object sender , RoutedEventArgs e )
			{
			ActionsEditor.Info.ShowDialog ();
			// The editor may have changed the action set, so events are checked and the combo is
			// rebuilt. Select then reloads the panel and sets CanInput back to true.
			GpiManager.Instance.CheckActions ();
			CanInput = false;
			MakeActions ();
			CanInput = false;

			Select ( listEvents.SelectedIndex );
			RefreshChanges ();
			}

		private void comboActiveState_SelectionChanged ( object sender , SelectionChangedEventArgs e )
			{
			if ( CanInput==false ) return;
			// Combo index 0 or 1 is turned into the boolean active state, the inverse of the ToInt
			// used in Select.
			Event.Sets.ActiveState.Val = comboActiveState.SelectedIndex.ToBool ();
			}

		#endregion
		}
	}
