/*
 * Measures time with the winmm millisecond clock timeGetTime. For the object's lifetime it raises
 * the system timer resolution with timeBeginPeriod, so readings are finer than the default tick.
 * Each constructor's timeBeginPeriod is paired with one timeEndPeriod in Dispose(bool), reached
 * either through Dispose or the finalizer, and _disposed makes sure that release happens only
 * once. Readings are converted from milliseconds to seconds by dividing by Freq.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SLTitlePreviewCtrl.PerfCounters
{
    public class MMediaCounter : IPerfCounter, IDisposable
    {
        #region Imports
        [DllImport("Winmm.dll")]
        private static extern uint timeBeginPeriod(uint uPeriod);
        [DllImport("Winmm.dll")]
        private static extern uint timeEndPeriod(uint uPeriod);
        [DllImport("Winmm.dll")]
        private static extern uint timeGetTime();
        #endregion

        #region Constants
        private const double Freq = 1000.0;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// resolution is in milliseconds; 1 asks for 1 ms timer granularity until the object is
        /// disposed.
        /// </summary>
        public MMediaCounter(uint resolution)
        {
            _resolution = resolution;
            timeBeginPeriod(_resolution);
            _disposed = false;
        }

        public MMediaCounter()
        {
            _resolution = 1;
            timeBeginPeriod(_resolution);
            _disposed = false;
        }

        ~MMediaCounter()
        {
            Dispose(false);
        }
        #endregion

        #region Private Fields
        private long _start;
        private double _lastDelta;
        private readonly uint _resolution = 1;
        #endregion

        #region Protected Fields
        protected bool _disposed;
        #endregion

        #region Overriden Implementation
        public double LastDelta => _lastDelta;

        public void Start()
        {
            _start = timeGetTime();
        }

        public double Finish()
        {
            long end = timeGetTime();
            // Records the interval and makes end the new start, so back-to-back Finish calls
            // measure consecutive intervals; for example, start 5000 and end 5016 give 0.016 s.
            Interlocked.Exchange(ref _lastDelta, (end - _start) / Freq);
            Interlocked.Exchange(ref _start, end);
            return _lastDelta;
        }

        public double Current => timeGetTime() / Freq;

        public double FromStart => (timeGetTime() - _start) / Freq;
        #endregion
        #region Object Overrides
        public override string ToString()
        {
            return _lastDelta.ToString();
        }
        #endregion
        #region Implementation of IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Protected Methods
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Only a positive resolution is released; with 0, no timeEndPeriod call is made.
                if(_resolution > 0) timeEndPeriod(_resolution);
                _disposed = true;
            }
        }
        #endregion
    }
}
