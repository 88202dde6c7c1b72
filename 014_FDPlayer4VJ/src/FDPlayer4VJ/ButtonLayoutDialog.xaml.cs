/*
 * A dialog, hidden at start, that edits the button grid layout (chain count, buttons per chain,
 * font size) and the hotkeys, GPI event names and MIDI controls of the main window's Take and Stop
 * buttons. Each time it becomes visible, it saves the current hotkeys and loads the MIDI controls
 * into local working copies. OK writes the layout, GPI names, hotkey text and those copies back,
 * rescans GPIs and redraws every tab's button panel. Cancel or closing puts the saved hotkeys back
 * and hides the dialog. Hotkey capture and MIDI checks are passed to the main window's button
 * settings window.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MivaRia;

namespace FDPlayer4VJ
{
    /// <summary>
    /// Interaction logic for ButtonLayoutDialog.xaml
    /// </summary>
    public partial class ButtonLayoutDialog : Window
    {
        public HotkeysAndGPIsWindow w_HotkeysAndGPIs = new HotkeysAndGPIsWindow();

        /// <summary>
        /// The Take and Stop hotkey objects saved when the dialog is shown; Cancel assigns them
        /// back to the buttons.
        /// </summary>
        clHotKey OldHotKeyStart = new clHotKey();
		clHotKey OldHotKeyStop = new clHotKey();
        /// <summary>
        /// Working MIDI controls for Take and Stop, filled by CopyFrom on show and on each received
        /// control; they are assigned to the buttons only on OK.
        /// </summary>
        MivaRia.clMidiControl TakeMidi = new clMidiControl();
        MivaRia.clMidiControl StopMidi = new clMidiControl();
        ChooseMidiControlWindow w_ChooseMidiControl = new ChooseMidiControlWindow();

        public ButtonLayoutDialog()
        {
            InitializeComponent();
            // Start hidden; the instance is reused by Hide and show, and Window_Closing keeps it
            // from closing.
            Visibility = Visibility.Hidden;
            tb_MidiTake.TextChanged += ButtonSettingsWindow.tb_Midi_TextChanged;
            tb_MidiStop.TextChanged += ButtonSettingsWindow.tb_Midi_TextChanged;
        }

        int PrevBPerChain, PrevBChainCount;
        private void b_BChainCount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Digit keys pass and all other keys are swallowed; the second check then lets editing
            // and navigation keys through again. For example, Key.A stays handled and is blocked,
            // while Key.Back is first marked handled and then reset to false.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 ||
                e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab || e.Key == Key.Enter || e.Key == Key.Escape)
            {
                e.Handled = false;
            }

        }

        private void Page_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Escape hides the dialog without restoring hotkeys. It does nothing while a hotkey
            // box has focus, because there Escape may be typed as a hotkey.
            if (e.Key == Key.Escape && !tb_HotkeyStart.IsFocused && !tb_HotkeyStop.IsFocused)
            {
                this.Hide();
            }
        }

        MainWindow w_Main { get { return MainWindow.w_Main; } }

        private void b_ButtonLayoutDialog_OK_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ButtonsChainsCount = utb_ChainsCount.Value;
            MainWindow.ButtonsPerChain = utb_ButtonsPerChain.Value;

            // A GPI name changes only when something is selected; a selected item that is not a
            // ComboBoxItem clears the name.
            if (cb_GPIEventsStart.SelectedItem != null)
            {
                if (cb_GPIEventsStart.SelectedItem is ComboBoxItem)
                    w_Main.b_Take.GPIObjName = (cb_GPIEventsStart.SelectedItem as ComboBoxItem).Content as String;
                else w_Main.b_Take.GPIObjName = "";
            }
            if (cb_GPIEventsStop.SelectedItem != null)
            {
                if (cb_GPIEventsStop.SelectedItem is ComboBoxItem)
                    w_Main.b_Stop.GPIObjName = (cb_GPIEventsStop.SelectedItem as ComboBoxItem).Content as String;
                else w_Main.b_Stop.GPIObjName = "";
            }


            // The rescan runs after both names are set, so it sees the new Take and Stop
            // assignments.
            w_Main.GPILibrary.RescanButtonsGPIs();

            // The "not defined" placeholder text means no hotkey was chosen, so the button keeps
            // its existing keys.
            if (tb_HotkeyStart.Text != (string)ButtonSettingsWindow.ts_HotkeyisNotDefined) MainWindow.w_Main.b_Take.HotKey.sKeys = tb_HotkeyStart.Text;
            if (tb_HotkeyStop.Text != (string)ButtonSettingsWindow.ts_HotkeyisNotDefined) MainWindow.w_Main.b_Stop.HotKey.sKeys = tb_HotkeyStop.Text;

            MainWindow.w_Main.b_Take.MidiControl = TakeMidi;
            MainWindow.w_Main.b_Stop.MidiControl = StopMidi;

            // Redraw each tab so the new chain count and buttons-per-chain values take effect.
            foreach (MainWindow.clTab b in w_Main.tc_Buttons.Items) b.DrawButtonPanel();
            

            Hide();
          
        }

        private void b_ButtonLayoutDialog_Cancel_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.w_Main.b_Take.HotKey = OldHotKeyStart; 
            MainWindow.w_Main.b_Stop.HotKey = OldHotKeyStop; 
            this.Hide();
        }

        private void wbd_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The shared tooltips are closed on every visibility change, both on show and on hide.
            ButtonSettingsWindow.tt_Midi.IsOpen = ButtonSettingsWindow.tt_Hotkey.IsOpen = false;
            
            // Everything below is reloaded on each show, so OK and Cancel act on values taken at
            // that moment.
            if (Visibility == System.Windows.Visibility.Visible)
            {
                OldHotKeyStart = MainWindow.w_Main.b_Take.HotKey;
                OldHotKeyStop = MainWindow.w_Main.b_Stop.HotKey;               

                w_HotkeysAndGPIs.Owner = this; 

                tb_HotkeyStart.Text = MainWindow.w_Main.b_Take.HotKey.sKeys;
                tb_HotkeyStop.Text = MainWindow.w_Main.b_Stop.HotKey.sKeys;

                ButtonSettingsWindow.FillGPIComboBox(MainWindow.PseudoClicks.GetPClickByButton(MainWindow.w_Main.b_Take), cb_GPIEventsStart, null);
                ButtonSettingsWindow.FillGPIComboBox(MainWindow.PseudoClicks.GetPClickByButton(MainWindow.w_Main.b_Stop), cb_GPIEventsStop, null);
                tb_MidiTake.Text = MainWindow.w_Main.b_Take.MidiControl.ToString(eMidiText.CodeAndChannel);
                tb_MidiStop.Text = MainWindow.w_Main.b_Stop.MidiControl.ToString(eMidiText.CodeAndChannel);
                TakeMidi.CopyFrom(MainWindow.w_Main.b_Take.MidiControl);
                StopMidi.CopyFrom(MainWindow.w_Main.b_Stop.MidiControl);
                // Re-enable OK, since a Take/Stop MIDI clash may have disabled it on the previous
                // use.
                b_OK.IsEnabled = true;

                utb_ButtonsPerChain.Value = MainWindow.ButtonsPerChain;
                utb_ChainsCount.Value = MainWindow.ButtonsChainsCount;
                utb_FontSize.Value = MainWindow.ButtonFontSize;
                PrevBPerChain = MainWindow.ButtonsPerChain;
                PrevBChainCount = MainWindow.ButtonsChainsCount;

                // Grey text and a different tooltip show that no MIDI device is present.
                if (clMidi.IsMidiPresent) { tb_MidiTake.Foreground = tb_MidiStop.Foreground = Brushes.Black; tb_MidiTake.ToolTip = tb_MidiStop.ToolTip = ButtonSettingsWindow.ts_PresskeyonMIDI; }
                else { tb_MidiTake.Foreground = tb_MidiStop.Foreground = Brushes.Gray;
                tb_MidiTake.ToolTip = tb_MidiStop.ToolTip = ButtonSettingsWindow.ts_MIDIdeviceisnotplugged;
                }
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // During application shutdown the window may close; otherwise the close is cancelled
            // and handled as Cancel, so the instance can be shown again.
            if (MainWindow.AbsClosing) return;
            e.Cancel = true;
            // Hide Window
            this.b_ButtonLayoutDialog_Cancel_Click(null, null);
           
        }

        private void utb_FontSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // The font size is applied as soon as it changes, so Cancel does not undo it.
            MainWindow.ButtonFontSize = utb_FontSize.Value;
    
        }

        private void tb_HotKey_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ButWin != null) ButWin.tb_HotKey_LostFocus(sender, e);
        }

        private void tb_HotKey_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ButWin != null) ButWin.tb_HotKey_GotFocus(sender, e);
        }

        private void tb_Hotkey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Hotkey capture is passed to the button settings window after pointing its
            // TestedClick at the button being edited. When that window does not exist, the key is
            // processed normally.
            if (ButWin != null)
            {
                if (sender == tb_HotkeyStart) ButWin.TestedClick.Position = MainWindow.w_Main.b_Take.Position;
                if (sender == tb_HotkeyStop) ButWin.TestedClick.Position = MainWindow.w_Main.b_Stop.Position;
                ButWin.tb_Hotkey_PreviewKeyDown(sender, e);
                e.Handled = true;
            }

        }

        /// <summary>
        /// Null when either the main window or its button settings window is missing; the focus,
        /// key, text and selection handlers check this before passing work on.
        /// </summary>
        ButtonSettingsWindow ButWin { get { return MainWindow.w_Main == null || MainWindow.w_Main.w_ButtonSettingsWindow == null ? null : MainWindow.w_Main.w_ButtonSettingsWindow; } }

        private void tb_HotKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ButWin != null) ButWin.tb_HotKey_TextChanged(sender, e);
        }

        private void cb_GPIEventsStop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ButWin != null) ButWin.cb_GPI_SelectionChanged(sender, e);
        }

        private void b_Hotkeys_Click(object sender, RoutedEventArgs e)
        {
            // Reload the hotkey boxes and GPI lists from the buttons' current values once that
            // window has been shown.
            MyApp.ShowInCenterOfOwner(this, w_HotkeysAndGPIs, true);
            tb_HotkeyStart.Text = MainWindow.w_Main.b_Take.HotKey.sKeys;
            tb_HotkeyStop.Text = MainWindow.w_Main.b_Stop.HotKey.sKeys;
            ButtonSettingsWindow.FillGPIComboBox(MainWindow.PseudoClicks.GetPClickByButton(MainWindow.w_Main.b_Take), cb_GPIEventsStart, null);
            ButtonSettingsWindow.FillGPIComboBox(MainWindow.PseudoClicks.GetPClickByButton(MainWindow.w_Main.b_Stop), cb_GPIEventsStop, null);
        }


        private void tb_MidiTake_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Background = Brushes.LightBlue;
        }

        private void tb_MidiTake_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Background = null;
        }

        private void tb_MidiTake_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sends an incoming MIDI control to whichever MIDI box has focus and stores it in the
        /// matching working copy. With neither box focused, the chooser window opens with the code.
        /// A true result focuses the Take box and runs this method again, false does the same for
        /// Stop, and any other result drops the control.
        /// </summary>
        internal void MidiControlReceived(clMidiControl Control)
        {
            if (tb_MidiTake.IsFocused)
            {
                // Clear the tab name and aim TestedClick at the Take button's position, so the
                // settings window handles the control for that button.
                ButWin.TestedClick.TabName = "";
                ButWin.TestedClick.Position = w_Main.b_Take.Position;
                ButWin.MidiControlReceived(Control, tb_MidiTake);
                TakeMidi.CopyFrom(Control);
            }
            else if (tb_MidiStop.IsFocused)
            {
                ButWin.TestedClick.TabName = "";
                ButWin.TestedClick.Position = w_Main.b_Stop.Position;
                ButWin.MidiControlReceived(Control, tb_MidiStop);
                StopMidi.CopyFrom(Control);
            }
            else
            {
                // The code text is updated even when the chooser is already open; the chooser is
                // shown only if it is not visible.
                w_ChooseMidiControl.tbl_Code.Text = Control.ToString(eMidiText.CodeAndChannel);
                if (!w_ChooseMidiControl.IsVisible)
                {
                    MyApp.ShowInCenterOfOwner(this, w_ChooseMidiControl, true);
                    if (w_ChooseMidiControl.Result == true) MyApp.RunInSameThread(() => { tb_MidiTake.Focus(); MidiControlReceived(Control); });
                    else if (w_ChooseMidiControl.Result == false) MyApp.RunInSameThread(() => { tb_MidiStop.Focus(); MidiControlReceived(Control); });
                }
            }
            // Take and Stop must not share one MIDI control. Equal working copies turn both boxes
            // red and disable OK until they differ, and this check runs after every received
            // control.
            if (StopMidi.IsEqualTo(TakeMidi))
            {
                ButtonSettingsWindow.tt_Midi.IsOpen = false;
                tb_MidiTake.Foreground = tb_MidiStop.Foreground = Brushes.Red;
                b_OK.IsEnabled = false;
            }
            else
            {
                tb_MidiTake.Foreground = tb_MidiStop.Foreground = Brushes.Black;
                b_OK.IsEnabled = true;
            }

        }

    }

}
