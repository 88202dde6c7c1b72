/*
 * Records an AirItem's title, check state, duration and WAV mode when constructed, so later calls
 * can compare those stored values with what Item reports at call time and describe any
 * differences.
 */
using Common;
using System;

namespace DalriFen
{
    public struct AirItemCheckStruct
    {
        public AirItem Item;
        public string Title;
        public StateEnum State;
        public TimeSpan Duration;
        public WavModeEnum WavMode;
        public AirItemCheckStruct(AirItem item)
        {
            Item = item;
            Title = item.Title;
            State = item.CheckState;
            Duration = item.Duration;
            WavMode = item.WavMode();
        }
        /// <summary>
        /// True when any of the four recorded values differs from Item's current value.
        /// </summary>
        public bool Changed()
        {
            return Title != Item.Title || State != Item.CheckState || Duration != Item.Duration || WavMode != Item.WavMode();
        }
        /// <summary>
        /// Each differing field adds an "old-&gt;new" entry, and the rpm flag adds "PostPlay".
        /// </summary>
        public string ChangeString(bool rpm, string ch = null)
        {
            SM sb = SM.New;
            if(State != Item.CheckState)sb = sb - "State (" + State + "->"+Item.CheckState+")";
            if (Duration != Item.Duration) sb = sb - "Duration (" + Timecode.MakeTime(Duration, 100) + "->" + Timecode.MakeTime(Item.Duration, 100) + ")";
            if (WavMode != Item.WavMode()) sb = sb - "WavMode (" + WavMode + "->" + Item.WavMode()+ ")";
            if (Title != Item.Title) sb = sb - "Title (" + Title + "->" + Item.Title + ")";
            if (rpm) sb -= "PostPlay";
            // ch is used only when no field differs and rpm is false.
            if (sb.Length == 0) sb -= ch;
            return SM.New + "Check change:" + (string)sb;
        }
    }
}
