/*
 * Measures time with the Windows high-resolution performance counter. The counter frequency in
 * ticks per second is read once into s_freq when the class initializes, and every reading is
 * divided by it to give seconds. Current is the raw counter in seconds, FromStart is the time
 * since the last Start or Finish, and Finish both records that interval and restarts it.
 */
using System.Runtime.InteropServices;

namespace SLTitlePreviewCtrl.PerfCounters
{
    public class PerfCounter : IPerfCounter
    {
        #region Private Members
        private long _start;
        private double _lastDelta;
        #endregion

        #region Static

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
           ref long performanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
           ref long frequency);
        
        private static double s_freq = QueryFreq();
        private static double QueryFreq()
        {
            long f = 0;
            QueryPerformanceFrequency(ref f);
            return f;
        }
        #endregion

        #region Overriden Implementation
        public double LastDelta => _lastDelta;
        public void Start()
        {
            _start = 0;
            QueryPerformanceCounter(ref _start);
        }

        public double Finish()
        {
            long end = 0;
            QueryPerformanceCounter(ref end);
            // Example: with s_freq 10,000,000 and a difference of 166,667 ticks, _lastDelta is
            // about 0.0167 s.
            _lastDelta = (end - _start) / s_freq;
            _start = end;
            return _lastDelta;
        }

        public double Current
        {
            get
            {
                long end = 0;
                QueryPerformanceCounter(ref end);
                return end / s_freq;
            }
        }

        public double FromStart
        {
            get
            {
                long end = 0;
                QueryPerformanceCounter(ref end);
                return (end - _start)/s_freq;
            }
        }
        #endregion

        #region Object Overrides
        public override string ToString()
        {
            // Four decimals show tenths of a millisecond.
            return _lastDelta.ToString("F4");
        }
        #endregion
    }

}
