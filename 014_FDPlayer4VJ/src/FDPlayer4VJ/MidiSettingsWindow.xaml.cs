/*
 * Lets the user pick a MIDI input, pairs it with the output that has the same capability name, and
 * edits the code and channel sent for the Off, Activated, Prepared and Playing states. Each time
 * the window is shown it records the state of every mapped pseudo-click control. Unless it is
 * refreshing, it also records the current devices, keeping a private copy of the output's codes.
 * Edits go straight into clMidi.DefOutDevice and preview the edited state on all mapped controls.
 * Hiding puts the recorded states back, and Cancel also restores the recorded devices.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MivaRia;
using Sanford.Multimedia.Midi;

namespace FDPlayer4VJ {
    /// <summary>
    /// Interaction logic for MidiSettingsWindow.xaml
    /// </summary>
    public partial class MidiSettingsWindow : Window {

        private static TransString ts_OutDeviceFound = "#Appropriate output device found";
        private static TransString ts_OutDeviceNotFound = "#Not found";
        private static TransString ts_Found = "#Found";

        /// <summary>
        /// Device snapshot for Cancel. OldOutDev is a separate object holding new copies of the
        /// four code pairs, so edits to DefOutDevice leave it unchanged.
        /// </summary>
        private clMidiInDevice OldInDev;
        private clMidiOutDevice OldOutDev;
        /// <summary>
        /// Holds the state a pseudo-click's control had when the window opened, so previews can be
        /// undone on hide.
        /// </summary>
        private class stOldMidiState {
            public MainWindow.clPseudoClick pc;
            public eMidiState State;
        }

        private List<stOldMidiState> OldStates = new List<stOldMidiState>();

        public MidiSettingsWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// DefOutDevice is cleared and the state boxes disabled first, so an input without a
        /// same-named output ends with no output chosen and nothing editable. Selecting an item
        /// from code, as FillCBox_InDev does, also runs this handler.
        /// </summary>
        private void cb_InDevices_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ToggleStateControls(false);
            tbl_OutFound.Foreground = Brushes.Black;
            clMidi.DefOutDevice = null;

            if (cb_InDevices.SelectedItem == null) return;
            clMidiInDevice inDev = (cb_InDevices.SelectedItem as ComboBoxItem).Tag as clMidiInDevice;
            if (inDev == null) return;
            clMidi.DefInDevice = inDev;

            // Pairing is by exact name equality, and the first matching output wins.
            foreach (clMidiOutDevice outDev in clMidi.OutDevices) {
                if (outDev.Caps.name == inDev.Caps.name) {
                    tbl_OutFound.Text = ts_Found;
                    tbl_OutFound.Foreground = Brushes.Green;
                    clMidi.DefOutDevice = outDev;
                    break;
                }
            }
            if (clMidi.DefOutDevice == null) {
                tbl_OutFound.Text = ts_OutDeviceNotFound;
                return;
            }
            // Load the current code and channel of all four states, and enable the boxes only once
            // there is a device to edit.
            tb_InactiveState.Value = clMidi.DefOutDevice.Off.Code;
            tb_ChInactive.Value = clMidi.DefOutDevice.Off.Channel;
            tb_ActiveState.Value = clMidi.DefOutDevice.Activated.Code;
            tb_ChActive.Value = clMidi.DefOutDevice.Activated.Channel;
            tb_PreparedState.Value = clMidi.DefOutDevice.Prepared.Code;
            tb_ChPrepared.Value = clMidi.DefOutDevice.Prepared.Channel;
            tb_PlayingState.Value = clMidi.DefOutDevice.Playing.Code;
            tb_ChPlaying.Value = clMidi.DefOutDevice.Playing.Channel;
            ToggleStateControls(true);
        }

        /// <summary>
        /// Finds the snapshot's OutputDevice by reference among the current outputs and copies the
        /// recorded codes back into it. A refresh clears both snapshots, so after a refresh Cancel
        /// changes no devices. Hiding then restores the control states.
        /// </summary>
        private void b_Cancel_Click(object sender, RoutedEventArgs e) {
            if (OldOutDev != null) {
                foreach (clMidiOutDevice outDev in clMidi.OutDevices) {
                    if (OldOutDev.Device == outDev.Device) {
                        clMidi.DefOutDevice = outDev;
                        clMidi.DefOutDevice.CopyFrom(OldOutDev);
                        break;
                    }
                }
            }
            if (OldInDev != null) {
                foreach (clMidiInDevice inDev in clMidi.InDevices) {
                    if (OldInDev == inDev) {
                        clMidi.DefInDevice = inDev;
                        break;
                    }
                }
            }
            Hide();
        }

        /// <summary>
        /// Edits are already stored in DefOutDevice, so accepting only hides; the hide still
        /// restores the previewed control states.
        /// </summary>
        private void b_OK_Click(object sender, RoutedEventArgs e) {
            Hide();
        }

        /// <summary>
        /// Shared by all eight boxes: the sender decides which stMidiCmd field gets the new value
        /// and which state to preview. Example: setting tb_ChPrepared to 3 sets Prepared.Channel to
        /// 3 and calls SetState(Prepared) on every non-empty control. Nothing happens without an
        /// output device.
        /// </summary>
        private void tb_InactiveState_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e) {
            clMidiOutDevice outDev = clMidi.DefOutDevice;
            if (outDev == null) return;
            int val = (sender as UpDownTextBox).Value;
            eMidiState ms = eMidiState.Off;
            if (sender == tb_InactiveState) { outDev.Off.Code = val; ms = eMidiState.Off; }
            if (sender == tb_ChInactive) { outDev.Off.Channel = val; ms = eMidiState.Off; }
            if (sender == tb_ActiveState) { outDev.Activated.Code = val; ms = eMidiState.Activated; }
            if (sender == tb_ChActive) { outDev.Activated.Channel = val; ms = eMidiState.Activated; }
            if (sender == tb_PreparedState) { outDev.Prepared.Code = val; ms = eMidiState.Prepared; }
            if (sender == tb_ChPrepared) { outDev.Prepared.Channel = val; ms = eMidiState.Prepared; }
            if (sender == tb_PlayingState) { outDev.Playing.Code = val; ms = eMidiState.Playing; }
            if (sender == tb_ChPlaying) { outDev.Playing.Channel = val; ms=eMidiState.Playing; }

            foreach (MainWindow.clPseudoClick pc in MainWindow.PseudoClicks.Items)
                if (!pc.MidiControl.IsEmpty)
                    pc.MidiControl.SetState(ms);
        }

        /// <summary>
        /// Hiding instead of closing keeps this instance reusable; the window really closes only
        /// once MainWindow.AbsClosing is set.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (MainWindow.AbsClosing) return;
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Reads IsVisible rather than the event args, so the refresh button can call this with a
        /// null sender to re-snapshot control states and refill the list. A null sender leaves both
        /// device snapshots null.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (!IsVisible) {
                foreach (stOldMidiState os in OldStates)
                    os.pc.MidiControl.SetState(os.State);
                return;
            }
            OldStates.Clear();
            foreach (MainWindow.clPseudoClick pc in MainWindow.PseudoClicks.Items)
                if (!pc.MidiControl.IsEmpty)
                    OldStates.Add(new stOldMidiState { pc = pc, State = pc.MidiControl.State });
            OldInDev = null;
            OldOutDev = null;

            if (sender != null) {
                OldInDev = clMidi.DefInDevice;
                if (clMidi.DefOutDevice != null) {
                    OldOutDev = new clMidiOutDevice();
                    OldOutDev.CopyFrom(clMidi.DefOutDevice);
                }
            }
            FillCBox_InDev();
        }

        private void ToggleStateControls(bool IsEnabled) {
            foreach (FrameworkElement fe in gr_States.Children)
                fe.IsEnabled = IsEnabled;
        }

        /// <summary>
        /// Rebuilds the input list. Green text and the found tooltip mark inputs that have a
        /// same-named output, and DefInDevice is selected again. With no inputs, the cbi_Refresh
        /// entry is shown and selected.
        /// </summary>
        private void FillCBox_InDev() {
            cb_InDevices.Items.Clear();
            ToggleStateControls(false);
            ComboBoxItem cbi;
            foreach (clMidiInDevice inDev in clMidi.InDevices) {
                cbi = new ComboBoxItem { Content = inDev.Caps.name, Tag = inDev };
                foreach (clMidiOutDevice outDev in clMidi.OutDevices) {
                    if (outDev.Caps.name == inDev.Caps.name) {
                        cbi.Foreground = Brushes.Green;
                        cbi.ToolTip = ts_OutDeviceFound;
                        break;
                    }
                }
                if (cbi.Foreground != Brushes.Green)
                    cbi.ToolTip = ts_OutDeviceNotFound;
                cb_InDevices.Items.Add(cbi);
                if (clMidi.DefInDevice == inDev) cb_InDevices.SelectedItem = cbi;
            }
            if (cb_InDevices.Items.Count == 0) {
                cb_InDevices.Items.Add(cbi_Refresh);
                cb_InDevices.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Spins img once through 360 degrees over half a second while devices are rescanned.
        /// FindDevices closes and recreates every device, so the window is then re-snapshotted and
        /// refilled as on a show.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(0.5)));
            RotateTransform rt = new RotateTransform();
            sb.Children.Add(da);
            img.RenderTransform = rt;
            img.RenderTransformOrigin = new Point(0.5, 0.5);
            rt.BeginAnimation(RotateTransform.AngleProperty, da);
            clMidi.FindDevices();
            Window_IsVisibleChanged(null, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Runs the value handler with the box's current value, so focusing a box previews its
        /// state on the controls without changing any setting.
        /// </summary>
        private void tb_InactiveState_GotFocus(object sender, RoutedEventArgs e) {
            tb_InactiveState_ValueChanged(sender, new RoutedPropertyChangedEventArgs<int>(0, 0));
        }


    }
}
