/*
 * Wraps MIDI input and output devices from the Sanford library. clMidi keeps static lists of every
 * device, a default input/output pair and one shared callback. FindDevices closes the old devices
 * and opens all current ones, then pairs inputs and outputs by identical capability name. Each
 * input starts recording as soon as it is built and forwards every message to
 * clMidi.OnMessageReceived. Each output holds the code and channel sent for four states.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sanford.Multimedia.Midi;

namespace MivaRia {
    public class clMidiInDevice {
        public InputDevice Device;
        public MidiInCaps Caps;

        /// <summary>
        /// The device is opened and recording starts here, so an unavailable device throws during
        /// construction; FindDevices catches that.
        /// </summary>
        public clMidiInDevice(int DeviceID) {
            Device = new InputDevice(DeviceID);
            Caps = InputDevice.GetDeviceCapabilities(DeviceID);

            Device.StartRecording();
            Device.ChannelMessageReceived += new EventHandler<Sanford.Multimedia.Midi.ChannelMessageEventArgs>(Device_ChannelMessageReceived);
            Device.SysCommonMessageReceived += new EventHandler<Sanford.Multimedia.Midi.SysCommonMessageEventArgs>(Device_SysCommonMessageReceived);
            Device.SysExMessageReceived += new EventHandler<Sanford.Multimedia.Midi.SysExMessageEventArgs>(Device_SysExMessageReceived);
            Device.SysRealtimeMessageReceived += new EventHandler<Sanford.Multimedia.Midi.SysRealtimeMessageEventArgs>(Device_SysRealtimeMessageReceived);
            Device.Error += new EventHandler<Sanford.Multimedia.ErrorEventArgs>(Device_Error);
        }

        /// <summary>
        /// Errors and all system messages reach the callback with a null control and the bool set
        /// to true; only channel messages pass false.
        /// </summary>
        private void Device_Error(object sender, Sanford.Multimedia.ErrorEventArgs e) {
            if (clMidi.OnMessageReceived != null)
                clMidi.OnMessageReceived(this, null, true, e.Error);
        }

        private void Device_SysRealtimeMessageReceived(object sender, Sanford.Multimedia.Midi.SysRealtimeMessageEventArgs e) {
            if (clMidi.OnMessageReceived != null)
                clMidi.OnMessageReceived(this, null, true, e.Message);
        }

        private void Device_SysExMessageReceived(object sender, Sanford.Multimedia.Midi.SysExMessageEventArgs e) {
            if (clMidi.OnMessageReceived != null)
                clMidi.OnMessageReceived(this, null, true, e.Message);
        }

        private void Device_SysCommonMessageReceived(object sender, Sanford.Multimedia.Midi.SysCommonMessageEventArgs e) {
            if (clMidi.OnMessageReceived != null)
                clMidi.OnMessageReceived(this, null, true, e.Message);
        }

        private void Device_ChannelMessageReceived(object sender, Sanford.Multimedia.Midi.ChannelMessageEventArgs e) {

            // Maps Data1 to Code, Data2 to Data and the channel to Channel. For example, a message
            // on channel 2 with Data1 20 and Data2 127 gives Code 20, Data 127, Channel 2.
            clMidiControl mc = new clMidiControl {
                Code = e.Message.Data1,
                Data = e.Message.Data2,
                Channel = e.Message.MidiChannel
            };

            if (clMidi.OnMessageReceived != null)
                clMidi.OnMessageReceived(this, mc, false, e.Message);

            MyApp.ShowDebug(MyApp.DbgType.Midi, "ChannelMessage: Command = {0}, MessageType = {1}, MidiChannel = {2}, Message = {3}, Status = {4}, Data1 = {5}, Data2 = {6}", 0,
                e.Message.Command, e.Message.MessageType, e.Message.MidiChannel, e.Message.Message.ToString("X"), e.Message.Status, e.Message.Data1, e.Message.Data2);
        }

    }

    /// <summary>
    /// A code and channel pair; -1 in either field marks it empty, and Empty builds a new such pair
    /// on each call.
    /// </summary>
    public class stMidiCmd {
        public int Code;
        public int Channel;

        public stMidiCmd(int Code, int Channel) {
            this.Code = Code;
            this.Channel = Channel;
        }

        public stMidiCmd(stMidiCmd Other) {
            this.Code = Other.Code;
            this.Channel = Other.Channel;
        }

        public static stMidiCmd Empty {
            get { return new stMidiCmd(-1, -1); }
        }
        public bool IsEmpty {
            get { return Code == -1 || Channel == -1; }
        }
    }

    public class clMidiOutDevice {
        public OutputDevice Device;
        public MidiOutCaps Caps;

        /// <summary>
        /// Per-state defaults, all on channel 0, until they are edited or overwritten by CopyFrom.
        /// </summary>
        public stMidiCmd Off = new stMidiCmd(0, 0);
        public stMidiCmd Activated = new stMidiCmd(42, 0);
        public stMidiCmd Prepared = new stMidiCmd(85, 0);
        public stMidiCmd Playing = new stMidiCmd(127, 0);

        public clMidiOutDevice(int DeviceID) {
            Device = new OutputDevice(DeviceID);
            Caps = OutputDevice.GetDeviceCapabilities(DeviceID);
        }

        /// <summary>
        /// Builds a holder without a device, which the settings window fills with CopyFrom for its
        /// snapshot.
        /// </summary>
        public clMidiOutDevice() { }

        /// <summary>
        /// Returns the stored object itself, so a caller that changes it changes this device's
        /// settings; unknown states get a fresh empty pair.
        /// </summary>
        internal stMidiCmd GetStateCode(eMidiState State) {
            switch (State) {
                case eMidiState.Off: return this.Off;
                case eMidiState.Activated: return this.Activated;
                case eMidiState.Prepared: return this.Prepared;
                case eMidiState.Playing: return this.Playing;
                default: return stMidiCmd.Empty;
            }
        }

        /// <summary>
        /// The four pairs are copied into new objects, so later edits to either device leave the
        /// other alone, while Device is shared by reference.
        /// </summary>
        internal void CopyFrom(clMidiOutDevice outDev) {
            Off = new stMidiCmd(outDev.Off);
            Activated = new stMidiCmd(outDev.Activated);
            Prepared = new stMidiCmd(outDev.Prepared);
            Playing = new stMidiCmd(outDev.Playing);
            Device = outDev.Device;
            Caps = outDev.Caps;
        }
    }

    public static class clMidi {
        public static List<clMidiInDevice> InDevices = new List<clMidiInDevice>();
        public static List<clMidiOutDevice> OutDevices = new List<clMidiOutDevice>();

        public static clMidiInDevice DefInDevice = null;
        public static clMidiOutDevice DefOutDevice = null;

        public static bool IsMidiPresent = false;

        /// <summary>
        /// One shared callback for every input; it is null until assigned, and each handler checks
        /// for that first.
        /// </summary>
        public static Action<clMidiInDevice, clMidiControl, bool, object> OnMessageReceived = null;

        /// <summary>
        /// Old devices are closed and dropped before new ones are listed. If any device fails to
        /// open, the error is logged and false is returned, and devices created before the failure
        /// stay in the lists.
        /// </summary>
        public static bool FindDevices() {
            CloseAll();

            InDevices.Clear();
            OutDevices.Clear();

            try {
                IsMidiPresent = false;
                int cnt = InputDevice.DeviceCount;
                for (int i = 0; i < cnt; i++) {
                    InDevices.Add(new clMidiInDevice(i));
                }

                cnt = OutputDevice.DeviceCount;
                for (int i = 0; i < cnt; i++) {
                    OutDevices.Add(new clMidiOutDevice(i));
                }
            } catch (Exception ex) {
                MyApp.ShowDebug(MyApp.DbgType.Exception, "Cannot init Midi devices: {0}", 4, ex.Message);
                return false;
            }

            // The outer loop does not stop, so the last input with a same-named output becomes the
            // default pair: if inputs A and B both match, B wins. With no match, the defaults keep
            // their earlier values.
            foreach (clMidiInDevice inDev in InDevices) {
                foreach (clMidiOutDevice outDev in OutDevices) {
                    if (inDev.Caps.name == outDev.Caps.name) {
                        DefInDevice = inDev;
                        DefOutDevice = outDev;
                        IsMidiPresent = true;
                        break;
                    }
                }
            }
            return true;
        }

        public static void CloseAll(bool InBackground = false) {
            if (InBackground)
                MyApp.RunInBackground(() => CloseAllDevices());
            else CloseAllDevices();
        }

        /// <summary>
        /// An exception from any Close is swallowed and ends the loop, so the remaining devices are
        /// not closed.
        /// </summary>
        private static void CloseAllDevices() {
            try {
                foreach (clMidiInDevice inDev in InDevices)
                    if (inDev.Device != null) inDev.Device.Close();
                foreach (clMidiOutDevice outDev in OutDevices)
                    if (outDev.Device != null) outDev.Device.Close();
            } catch { }
        }
    }
}
