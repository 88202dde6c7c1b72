/*
 * Builds an editing grid of bindings from MainWindow's pseudo-clicks and writes them back. On each
 * show, the rows added earlier are removed and rebuilt: Take, Stop, then every button of every
 * chain. Each row copies its pseudo-click's hotkey and MIDI control into its own objects. Key and
 * MIDI capture reuse the ButtonSettingsWindow handlers after pointing its TestedClick at the row's
 * position. OK creates any missing pseudo-clicks, stores the row copies and GPI choices, rescans
 * GPIs and refreshes each button's text. Cancel and closing only hide, so the same window is
 * reused.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MivaRia;
using static MivaRia.SLGPILibrary;

namespace FDPlayer4VJ
{
    /// <summary>
    /// Quick editor of the hotkey, GPI and MIDI bindings of every position at once: Take, Stop and
    /// each button position of the layout. The rows are rebuilt on every show from the pseudo-clicks;
    /// the edits go to them on OK only.
    /// </summary>
    public partial class HotkeysAndGPIsWindow : Window
    {
        /// <summary>
        /// HotKey and Midi are this window's own copies; the pseudo-click is changed only on OK.
        /// </summary>
        class clRow
        {
            public Point Position;
            public clHotKey HotKey = new clHotKey();
            public clMidiControl Midi = new clMidiControl();
            public TextBox tb_HotKey;
            public ComboBox cb_GPI;
            public TextBox tb_Midi;
        }

        List<clRow> Rows = new List<clRow>();

        public HotkeysAndGPIsWindow()
        {
            InitializeComponent();
            Visibility = Visibility.Hidden;
        }

        ButtonSettingsWindow ButWin { get { return MainWindow.w_Main.w_ButtonSettingsWindow; } }

        /// <summary>
        /// Returns the first pseudo-click at that position, or null, in which case the row starts
        /// with empty bindings.
        /// </summary>
        static MainWindow.clPseudoClick PseudoClickAt(Point Pos)
        {
            foreach (MainWindow.clPseudoClick pc in MainWindow.PseudoClicks.Items)
                if (pc.IsSamePos(Pos))
                    return pc;
            return null;
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The shared tooltips are closed on both show and hide.
            ButtonSettingsWindow.tt_Midi.IsOpen = ButtonSettingsWindow.tt_Hotkey.IsOpen = false;
            if (Visibility != Visibility.Visible)
                return;

            // The first four children and the first row definition are kept; only what an earlier
            // show added after them is removed.
            gr_Rows.Children.RemoveRange(4, gr_Rows.Children.Count - 4);
            gr_Rows.RowDefinitions.RemoveRange(1, gr_Rows.RowDefinitions.Count - 1);
            Rows.Clear();

            AddRow(MainWindow.w_Main.w_ButtonLayoutDialog.gb_Start.Header as string, MainWindow.w_Main.b_Take.Position);
            AddRow(MainWindow.w_Main.w_ButtonLayoutDialog.gb_Stop.Header as string, MainWindow.w_Main.b_Stop.Position);
            // Positions are zero-based and captions one-based, column first: chain 0 gives (1, 1),
            // (2, 1) and so on.
            for (int y = 0; y < MainWindow.ButtonsChainsCount; y++)
                for (int x = 0; x < MainWindow.ButtonsPerChain; x++)
                    AddRow(string.Format("({0}, {1})", x + 1, y + 1), new Point(x, y));
        }

        void AddRow(string Caption, Point Pos)
        {
            clRow row = new clRow { Position = Pos };
            MainWindow.clPseudoClick pc = PseudoClickAt(Pos);
            if (pc != null)
            {
                row.HotKey.CopyFrom(pc.Hotkey);
                row.Midi.CopyFrom(pc.MidiControl);
            }

            row.tb_HotKey = new TextBox { Margin = new Thickness(2), IsReadOnly = true, Text = row.HotKey.sKeys };
            // Lambdas read ButWin when each event fires, not when the row is built.
            row.tb_HotKey.TextChanged += (s, e) => ButWin.tb_HotKey_TextChanged(s, e);
            row.tb_HotKey.GotFocus += (s, e) => ButWin.tb_HotKey_GotFocus(s, e);
            row.tb_HotKey.LostFocus += (s, e) => ButWin.tb_HotKey_LostFocus(s, e);
            row.tb_HotKey.PreviewKeyDown += delegate (object s, KeyEventArgs e)
            {
                // TestedClick is pointed at this row before the shared handler runs, and the
                // handler's resulting HotKey is copied back into the row. Handled stops any
                // further processing of the key.
                ButWin.TestedClick.TabName = "";
                ButWin.TestedClick.Position = row.Position;
                ButWin.tb_Hotkey_PreviewKeyDown(s, e);
                row.HotKey.CopyFrom(ButWin.HotKey);
                e.Handled = true;
            };
            // An empty key text shows the not-defined message instead.
            if (row.tb_HotKey.Text == "")
                row.tb_HotKey.Text = ButtonSettingsWindow.ts_HotkeyisNotDefined;

            row.cb_GPI = new ComboBox { Margin = new Thickness(2) };
            ButtonSettingsWindow.FillGPIComboBox(pc, row.cb_GPI);

            row.tb_Midi = new TextBox { Margin = new Thickness(2), IsReadOnly = true };
            row.tb_Midi.TextChanged += ButtonSettingsWindow.tb_Midi_TextChanged;
            row.tb_Midi.Text = row.Midi.ToString(eMidiText.CodeAndChannel);
            row.tb_Midi.ToolTip = clMidi.IsMidiPresent ? ButtonSettingsWindow.ts_PresskeyonMIDI : ButtonSettingsWindow.ts_MIDIdeviceisnotplugged;

            gr_Rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // r is the index of the row definition just added; the caption, hotkey, GPI and MIDI
            // cells go in columns 0 to 3.
            int r = gr_Rows.RowDefinitions.Count - 1;
            UIElement[] cells = { new TextBlock { Text = Caption, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center }, row.tb_HotKey, row.cb_GPI, row.tb_Midi };
            for (int c = 0; c < cells.Length; c++)
            {
                Grid.SetRow(cells[c], r);
                Grid.SetColumn(cells[c], c);
                gr_Rows.Children.Add(cells[c]);
            }
            Rows.Add(row);
        }

        /// <summary>The control goes to the row whose MIDI box has the focus; without one it is dropped.</summary>
        public void MidiControlReceived(clMidiControl Control)
        {
            foreach (clRow row in Rows)
            {
                if (!row.tb_Midi.IsFocused)
                    continue;
                // Same set-up as for keys; afterwards, the row's copy takes the control's code,
                // channel and data.
                ButWin.TestedClick.TabName = "";
                ButWin.TestedClick.Position = row.Position;
                ButWin.MidiControlReceived(Control, row.tb_Midi);
                row.Midi.CopyFrom(Control);
                return;
            }
        }

        private void b_OK_Click(object sender, RoutedEventArgs e)
        {
            foreach (clRow row in Rows)
            {
                // A position without a pseudo-click gets a new one, so every row is saved, even
                // one left empty.
                MainWindow.clPseudoClick pc = PseudoClickAt(row.Position);
                if (pc == null)
                {
                    pc = new MainWindow.clPseudoClick { Position = row.Position };
                    MainWindow.PseudoClicks.Items.Add(pc);
                }
                // New objects are stored, so pseudo-clicks do not share the row instances that the
                // next show discards.
                pc.Hotkey = new clHotKey(row.HotKey);
                ComboBoxItem cbi = row.cb_GPI.SelectedItem as ComboBoxItem;
                // No selection, or an item without a Tag, saves an empty GPI name; otherwise the
                // Tag is cast to clGPIObject.
                pc.GPIName = cbi != null && cbi.Tag != null ? (cbi.Tag as clGPIObject).Name : "";
                clMidiControl midi = new clMidiControl();
                midi.CopyFrom(row.Midi);
                pc.MidiControl = midi;
            }
            // Runs once after all rows are stored: GPIs are rescanned and each button's hotkey and
            // tooltip text is rebuilt.
            MainWindow.w_Main.GPILibrary.RescanButtonsGPIs();
            foreach (clSmartButton b in MainWindow.ButtonsCollection.Buttons)
                b.UpdateHotkeyAndTooltipText();
            Hide();
        }

        private void b_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the program is exiting, the close goes ahead; otherwise it is cancelled and
            // the window only hidden.
            if (MainWindow.AbsClosing)
                return;
            e.Cancel = true;
            Hide();
        }
    }
}
