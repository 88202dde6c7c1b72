using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using EvveVex;

namespace GalbeTo
{
    #region Method extensions
    /// <summary> A task for FourCC controls. </summary>
    public static class FCCExtensions
    {
        /// <summary> Makes valid character from argument. </summary> <param name="value"> The value. </param> <returns> The valid character. </returns>
        private static char Bnd(char value)
        {
            // Only ASCII letters and digits are kept; every other character becomes a space.
            if(value >= '0' && value <= '9') return value;
            if(value >= 'a' && value <= 'z') return value;
            if(value >= 'A' && value <= 'Z') return value;
            return ' ';
        }

        // Make int from character. If it is out of 0-9 A-Z a-z, returns 0.
        private static int iBnd(char value) { value = Bnd(value); return value == ' ' ? 0 : value; }

        /// <summary> Converts a string to a fourCC. </summary>
        /// <param name="value">   The value. </param>
        /// <returns> Value as a uint. </returns>
        public static uint ToFCC(this string value)
        {
            if(value == null) return 0;
            int result = 0;
            // Byte n of the result comes from character n, so the first character ends up in the
            // lowest byte. For example "AB" gives 0x4241. Missing or invalid characters give 0
            // bytes.
            for(int n = 3; n >= 0; n--) result = (result << 8) + (n < value.Length? iBnd(value[n]): 0);
            // All four bytes are at most 0x7A, so the int never overflows before the cast.
            return (uint)result;
        }

        /// <summary> Convert fourCC to a string. </summary>  <param name="value"> The value. </param> <returns> The string. </returns>
        public static string ToFCC(this uint value)
        {
            // A 0 value gives an empty string and not four spaces, so an unset code round-trips as
            // empty.
            if(value == 0) return "";
            var ca = new char[4];
            // Reads from the lowest byte first, the reverse of the string conversion. Zero or
            // invalid bytes come out as spaces, so "AB" comes back as "AB  ".
            for(int n = 0; n < 4; n++) { ca[n] = Bnd((char)(value & 255)); value = value >> 8; }
            return new string(ca);
        }

    }
    #endregion Method extensions

    #region ItemValueBase<uint> extensions

    /// <summary> Item containing a FourCC as uint. </summary>
    public class ItemFcc: ItemValueBase<uint>
    {
        public override uint StringToValue(string value) { return FCCExtensions.ToFCC(value); }
        public override string ValueToString(uint value) { return FCCExtensions.ToFCC(value); }
    }
    #endregion ItemValueBase<uint> extensions

    #region Generic item extensiongs

    /// <summary> Wave recordin mode Item. </summary>
    public class ItemWavMode: ItemValues<int>
    {
        public ItemWavMode(): base(List)
        {}

        /// <summary>
        /// Mode 0 has no name, see ModeName.
        /// </summary>
        private static ValueList<int> List = new ValueList<int>()
            {Values = new int[] {0, 1, 2}, DefaultIndex = 0};

        /// <summary> Gets the mode name of the argument. </summary>
        /// <param name="mode"> The mode. </param>
        /// <returns> The mode name. </returns>
        public static TransString ModeName(int mode)
        {
            switch(mode)
            {
            // Mode 0 returns null and not a text, so callers must handle a null name.
            case 0: return null;
            case 1: return mSingle;
            case 2: return mMulty;
            default: return null;
            }
        }

        // Names (Explanations) of the record modes.
        static TransString mSingle = "#One separate audio file";
        static TransString mMulty = "#Several separate audio files";
    }

    /// <summary> Audio Mode Settings Item. </summary>
    public class ItemAudioMode: ItemValues<int>
    {
        public ItemAudioMode(): base(List)
        {}

        /// <summary>
        /// The default index 1 selects mode 1, one stereo line.
        /// </summary>
        private static ValueList<int> List = new ValueList<int>()
            {Values = new int[] {0, 1, 2, 3, 4}, DefaultIndex = 1};

        /// <summary> Gets the mode name of the argument. </summary>
        /// <param name="mode"> The mode. </param>
        /// <returns> The mode name. </returns>
        /// <remarks> If argument is index to the list (0, 1, 2, 3, 4), than these are the names for 
        /// no audio, one stereo, total, mono one stereo, mono all stereos. </remarks>
        public static TransString ModeName(int mode)
        {
            switch(mode)
            {
                case 0: return mNone; case 1: return mStereo1; case 2: return mTotal; case 3: return mStereo1Mono; case 4: return mStereoAllMono;
                default: return mNone;
            }
        }

        // Names (Explanations) of the audio modes.
        static TransString mNone = "#Don't write sound"; static TransString mStereo1 = "#Only first stereo line"; static TransString mTotal = "#All stereo lines";
        static TransString mStereo1Mono = "#Only first stereo line to pair of mono tracks"; static TransString mStereoAllMono = "#All stereo lines, each to pair of mono tracks";
    }

    /// <summary> CPU Affinity Item. For single threaded application all processes are avaliable by default. Default affinity
    /// is int maximum, meaning all threads. </summary>
    public class ItemCPUAffinity: Item<int>
    {
        /// <summary> Constructor. </summary>
        public ItemCPUAffinity() {Val = int.MaxValue;}

        /// <summary> Gets the actual processor affinity. </summary>
        /// <value> The actual. Getter when parsing in settings menu. </value>
        public int Actual
        {
            // The result is masked to the non-negative int range, which drops the top bit of the
            // mask computed by CPUAffinity.
            get{return (int)(DrateBex.CPUAffinity.CalculateActual(Val) & int.MaxValue);}
            set{Val = (int)(DrateBex.CPUAffinity.CalculateStored(Val, value) & int.MaxValue);}
        }
    }

    /// <summary> CPU Priority Item. </summary>
    public class ItemCPUPriority: ItemValues<int>
    {
        public ItemCPUPriority(): base(List)
        {}

        /// <summary>
        /// Values run from 3 down to 0, so the default index 2 selects the value 1.
        /// </summary>
        private static ValueList<int> List = new ValueList<int>()
            {Values = new int[] {3, 2, 1, 0}, DefaultIndex = 2};
    }

    /// <summary> Input format. </summary>
    public struct InputFormat
    {
        /// <summary> Width of the source video. </summary>
        public int Width;

        /// <summary> Height of the source video. </summary>
        public int Height;

        /// <summary> Frame rate of the source video. </summary>
        public double FrameRate;

        /// <summary> Two strucs are equal. </summary>
        /// <param name="other"> Othes structure. </param>
        /// <returns> True if all tree items are equal. </returns>
        public bool Equals(InputFormat other)
        {
            // Frame rates count as equal when they differ by less than 0.01, so 29.97 and 29.971
            // match.
            return (Width == other.Width && Height == other.Height && FrameRate.Distance(other.FrameRate) < 0.01);
        }

        /// <summary> Conver AVFormat to InputFormat. Converts full format of camera to a summary format. </summary>
        /// <param name="f"> AVFormat to be converted. </param>
        public static InputFormat From(FDExtCaptureFace.AVFormat f) {return new InputFormat() {Width = f.Width, Height = f.Height, FrameRate = f.FrameRate} ;}

        /// <summary> Return of the form "Width" x "Height" / "frame rate". </summary> <returns> The text relative to the item. </returns>
        public override string ToString()  { return (string)(SM.New + Width + " x " + Height + " / " + FrameRate.ToFixed(-2)); }
        
        /// <summary> Compares to this object. </summary>
        /// <param name="other"> Othes InputFormat. </param>
        /// <returns> Less 0 if this smaller, 0 if equal, more 0 if this greater. </returns>
        public int CompareTo(InputFormat other)
        {
            // Sorts by height first, then width, then frame rate. A frame rate within 0.01 counts
            // as equal, matching Equals.
            var rc = Height.CompareTo(other.Height); if(rc != 0) return rc; rc = Width.CompareTo(other.Width); if(rc != 0) return rc;
            if(FrameRate.Distance(other.FrameRate) < 0.01) return 0;
            return FrameRate.CompareTo(other.FrameRate);
        }
    }
    #endregion Generic item extensiongs
}
