using System;
using Sanford.Multimedia.Midi;

namespace MivaRia
{
    /// <summary>
    /// A control of a MIDI device (a key, pad or knob): its code (note or controller number),
    /// channel and last value. -1 in the code or channel marks it empty, as in stMidiCmd. Its LED
    /// is driven by SetState through the default output device.
    /// </summary>
    public class clMidiControl
    {
        public static TransString ts_MidiIsNotDefined = "#Not defined";

        public int Code = -1;
        public int Channel = -1;
        public int Data;
        public eMidiState State = eMidiState.Off;

        public bool IsEmpty
        {
            get { return Code == -1 || Channel == -1; }
            set
            {
                // Only true has a meaning: it clears the control.
                if (value)
                    Code = Channel = -1;
            }
        }

        public void CopyFrom(clMidiControl Source)
        {
            Code = Source.Code;
            Channel = Source.Channel;
            Data = Source.Data;
        }

        /// <summary>
        /// Same code on the same channel; the value is not compared (a key sends one on press and
        /// another on release). An empty control equals nothing.
        /// </summary>
        public bool IsEqualTo(clMidiControl Other)
        {
            return Other != null && !IsEmpty && !Other.IsEmpty && Code == Other.Code && Channel == Other.Channel;
        }

        /// <summary>
        /// "" for an empty control (the text boxes show ts_MidiIsNotDefined then), else the code,
        /// with the channel in brackets and the value after '='.
        /// </summary>
        public string ToString(eMidiText Text)
        {
            if (IsEmpty)
                return "";
            switch (Text)
            {
                case eMidiText.OnlyCode: return Code.ToString();
                case eMidiText.CodeAndChannel: return string.Format("{0} [{1}]", Code, Channel);
                case eMidiText.CodeAndData: return string.Format("{0} = {1}", Code, Data);
                default: return string.Format("{0} [{1}] = {2}", Code, Channel, Data);
            }
        }

        public override string ToString()
        {
            return ToString(eMidiText.All);
        }

        /// <summary>
        /// Lights the control's LED for the state: sends a note-on for the control's code with the
        /// state's code of the default output device as velocity, on the state's channel.
        /// </summary>
        public void SetState(eMidiState NewState)
        {
            State = NewState;
            clMidiOutDevice outDev = clMidi.DefOutDevice;
            if (IsEmpty || outDev == null || outDev.Device == null)
                return;
            stMidiCmd cmd = outDev.GetStateCode(NewState);
            if (cmd.IsEmpty)
                return;
            try
            {
                outDev.Device.Send(new ChannelMessage(ChannelCommand.NoteOn, cmd.Channel, Code, cmd.Code));
            }
            catch (Exception ex)
            {
                MyApp.ShowDebug(MyApp.DbgType.Midi, "SetState({0}) of {1}: {2}", 1, NewState, Code, ex.Message);
            }
        }
    }
}
