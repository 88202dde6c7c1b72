/*
 * Measures intervals with System.Diagnostics.Stopwatch and converts ticks to seconds through
 * Stopwatch.Frequency. Finish stops the watch, reads it and restarts it from zero, so FromStart
 * counts from the last Start or Finish. Current reads the raw timestamp instead and is unrelated
 * to the watch's own elapsed time.
 */
using System.Diagnostics;

namespace SLTitlePreviewCtrl.PerfCounters
{
    public class StopWatchCounter : IPerfCounter
    {
        #region Private Members
        private double _lastDelta;
        private Stopwatch _stopWatch = new Stopwatch();
        #endregion

        #region Overriden Implementation
        public double LastDelta => _lastDelta;

        public void Start()
        {
            _stopWatch.Reset();
            _stopWatch.Start();
        }

        public double Finish()
        {
            _stopWatch.Stop();
            _lastDelta = (double)_stopWatch.ElapsedTicks / Stopwatch.Frequency;
            Start();
            return _lastDelta;
        }

        public double Current => (double)Stopwatch.GetTimestamp() / Stopwatch.Frequency;

        public double FromStart => (double) _stopWatch.ElapsedTicks / Stopwatch.Frequency;
        #endregion

        #region Object Overrides
        public override string ToString()
        {
            return _lastDelta.ToString("F4");
        }
        #endregion
    }

}
