using Common;

// Callers name the parameters SoundIndicator.Parameters and import DrateBex.SoundIndicator as a namespace.
namespace DrateBex.SoundIndicator
{
    /// <summary>
    /// Parameters of a sound level indicator, all in dB (0..96). A level above -Red dB is red, above
    /// -Yellow yellow, above -Green green, above -Blue blue, so Red &lt;= Yellow &lt;= Green &lt;= Blue.
    /// The scale runs from -LowBound dB up to +ZeroTick dB.
    /// </summary>
    public struct Parameters
    {
        public int Red;
        public int Yellow;
        public int Green;
        public int Blue;
        public int LowBound;
        public int ZeroTick;

        public static Parameters Default
        {
            get { return new Parameters { Red = 6, Yellow = 12, Green = 40, Blue = 60, LowBound = 60, ZeroTick = 0 }; }
        }

        /// <summary>
        /// Brings the values into range: LowBound to 24..96 (the ticks' scale), ZeroTick to 0..LowBound,
        /// and each colour to 0..96 and no lower than the one before it.
        /// </summary>
        public void Verify()
        {
            LowBound = LowBound.Limit(24, 96);
            ZeroTick = ZeroTick.Limit(0, LowBound);
            Red = Red.Limit(0, 96);
            Yellow = Yellow.Limit(Red, 96);
            Green = Green.Limit(Yellow, 96);
            Blue = Blue.Limit(Green, 96);
        }
    }
}
