/*
 * Holds audio settings for eight signal lines, playback, six inputs and an auxiliary line, plus a
 * free-form live set. ALine maps a numeric source index to its line, and SetFromMirr copies only
 * mute and volume from another SetsInputs into this one, line by line.
 */
using EvveVex;

namespace DalriFen
{
    public class SetsInputs : Item
    {
        [AutoInit] public SetsInputLine Playback;
        [AutoInit] public SetsInputLine Input1;
        [AutoInit] public SetsInputLine Input2;
        [AutoInit] public SetsInputLine Input3;
        [AutoInit] public SetsInputLine Input4;
        [AutoInit] public SetsInputLine Input5;
        [AutoInit] public SetsInputLine Input6;
        [AutoInit] public SetsInputLine Aux;
        [AutoInit] public SetsInputsLive LiveSet;

        /// <summary>
        /// Sources 0 to 7 map to Playback, Input1 to Input6 and Aux in that order; any other value,
        /// negatives included, gives null, so callers must check the result.
        /// </summary>
        public SetsInputLine ALine(int src)
        {
            switch (src)
            {
                case 0: return Playback;
                case 1: return Input1;
                case 2: return Input2;
                case 3: return Input3;
                case 4: return Input4;
                case 5: return Input5;
                case 6: return Input6;
                case 7: return Aux;
                default: return null;
            }
        }

        public SetsInputs()
        {
            // Per this text, volume runs from 0 down to -96.
            Comment = "Inputs settings, volume 0..-96";
            Playback.Comment = "Playback parameters (Volume and Mute only)";
            Input1.Comment = "Input 1 parameters";
            Input2.Comment = "Input 2 parameters";
            Input3.Comment = "Input 3 parameters";
            Input4.Comment = "Input 4 parameters";
            Input5.Comment = "Input 5 parameters";
            Input6.Comment = "Input 6 parameters";
            Aux.Comment = "Auxiliary audio parameters";
        }

        /// <summary>
        /// LiveSet is not copied, and each line's Enabled, Audio, GPI, and Logo items keep their
        /// current values.
        /// </summary>
        public void SetFromMirr(SetsInputs mirr)
        {
            Playback.SetFromMirr(mirr.Playback);
            Input1.SetFromMirr(mirr.Input1);
            Input2.SetFromMirr(mirr.Input2);
            Input3.SetFromMirr(mirr.Input3);
            Input4.SetFromMirr(mirr.Input4);
            Input5.SetFromMirr(mirr.Input5);
            Input6.SetFromMirr(mirr.Input6);
            Aux.SetFromMirr(mirr.Aux);
        }
    }

    public class SetsInputLine : Item
    {
        [AutoInit] public Item<bool> Enabled;
        [AutoInit] public Item<bool> Mute;
        [AutoInit] public Item Audio;
        [AutoInit] public Item VolumeGPI;
        [AutoInit] public Item VolumeGPIName;
        [AutoInit] public Item Logo;
        [AutoInit] public Item<int> Volume;

        /// <summary>
        /// Copies only Mute and Volume; mirr is dereferenced directly, so passing null throws.
        /// </summary>
        public void SetFromMirr(SetsInputLine mirr)
        {
            Mute.SetFrom(mirr.Mute);
            Volume.SetFrom(mirr.Volume);
        }
    }
}
