/*
 * Turns the play cursor of a circular sound buffer into elapsed seconds. GetCurrentImpl adds the
 * bytes played since its previous call to LastProgress, and each public reading divides that total
 * by the format's average bytes per second. Start must come first so that LastPos matches the
 * cursor; Finish measures from StartPosition and then moves it forward.
 */
using PrivaDor.DirectSound;

namespace SLTitlePreviewCtrl.PerfCounters
{
    public class DSoundCounter : IPerfCounter
    {
        #region Properties
        private SecondaryBuffer SoundBuffer { get; set; }
        private double Freq { get; }

        private long StartPosition { get; set; }
        private long LastPos { get; set; }
        private long LastProgress { get; set; }
        private int BufferSize { get; }

        public double LastDelta { get; private set; }
        #endregion

        #region Constructor/Destructor
        public DSoundCounter(SecondaryBuffer soundBuffer, int bufferSize)
        {
            SoundBuffer = soundBuffer;
            BufferSize  = bufferSize;

            // Drops the reference as soon as the buffer is disposed.
            SoundBuffer.Disposing += (sender, e) => SoundBuffer = null;
            Freq = SoundBuffer.Format.AverageBytesPerSecond;
        }
        #endregion

        #region Overriden Implementation

        public double Current => GetCurrentImpl() / Freq;

        public double FromStart => (GetCurrentImpl() - StartPosition) / Freq;

        public double Finish()
        {
            // Store the play position
            long position = GetCurrentImpl();

            LastDelta = (position - StartPosition) / Freq;

            StartPosition = position;

            return LastDelta;
        }

        public void Start()
        {
            LastPos = SoundBuffer.PlayPosition;
            StartPosition = 0L;
            LastProgress = 0L;
            LastDelta = 0.0;
        }
        #endregion

        #region Private Methods
        private long GetCurrentImpl()
        {
            long currentPos = SoundBuffer.PlayPosition;
            // A cursor below the last reading means it wrapped. With BufferSize 1000, LastPos 900
            // and cursor 100, progress grows by 1000 - 900 + 100 = 200 bytes.
            if (currentPos < LastPos)
                LastProgress += (BufferSize - LastPos + currentPos);
            else
                LastProgress += (currentPos - LastPos);
            LastPos = currentPos;

            return LastProgress;
        }
        #endregion
    }

}
