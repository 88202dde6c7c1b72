/*
 * String constants for element names such as workspace, buttons, settings, tab items, pseudo
 * clicks and MIDI device; each value matches its name.
 */
namespace FDPlayer4VJ
{
    public class ElemNames
    {
        public const string Workspace = "Workspace";
        public const string Button = "Button";
        public const string Settings = "Settings";
        public const string CurrentVideoOutDevice = "CurrentVideoOutDevice";
        public const string TabItem = "TabItem";
        public const string PseudoClicks = "PseudoClicks";
        public const string MidiDevice = "MidiDevice";
    }
}
