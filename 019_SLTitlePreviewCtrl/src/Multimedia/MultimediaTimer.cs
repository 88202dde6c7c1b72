using System;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace SLTitlePreviewCtrl.Multimedia
{
    #region TimerCaps Structure
    /// <summary>
    /// Represents information about the multimedia timer capabilities.
    /// </summary>
    public struct TimerCaps
    {
        /// <summary>
        /// Smallest and largest supported timer periods in milliseconds, in the field order that
        /// timeGetDevCaps fills. Both fields are 32 bits wide, matching the native layout.
        /// </summary>
        public int periodMin;

        /// <summary>
        /// A requested period must lie between periodMin and this value.
        /// </summary>
        public int periodMax;
    }
    #endregion

    #region TimerMode Enumeration
    /// <summary>
    /// Specifies the type of timer event.
    /// </summary>
    [Flags]
    public enum TimerMode
    {
        /// <summary>
        /// Timer event occurs once.
        /// </summary>
        OneShot = 0,
        /// <summary>
        /// Timer event occurs periodically.
        /// </summary>
        Periodic = 1,
        /// <summary>
        /// Function is called on a separate thread (default).
        /// </summary>
        CallbackFunction = 0x0000,
        /// <summary>
        /// Thread is signaled when the timer event occurs.
        /// Windows 98/Me: This value is not supported.
        /// </summary>
        CallbackEventSet = 0x0010,
        /// <summary>
        /// Windows 95/98/Me: This is the same as the CallbackEventSet value.
        /// Windows NT/2000/XP: The thread is pulsed (set to signaled state then reset to nonsignaled state) when the timer event occurs.
        /// Not supported for threads that are in the process of terminating.
        /// To ensure correct operation in all versions of Windows, use the following code:
        /// if(OSVersion.Platform == PlatformID.Win32NT) {mode |= TimerMode.CallbackEventPulse;} else {mode |= TimerMode.CallbackEventSet;}
        /// </summary>
        CallbackEventPulse = 0x0020,
        /// <summary>
        /// All pending events that were set by using this timer ID are canceled when the call returns.
        /// </summary>
        KillSynchronous = 0x0100
    }
    #endregion

    #region TimerStartException Class
    /// <summary>
    /// Represents a wrapper class for multimedia timer start exceptions.
    /// </summary>
    public class TimerStartException : ApplicationException
    {
        /// <summary>
        /// Carries only a message, with no error code or inner exception, so callers can tell
        /// failures apart only by that text.
        /// </summary>
        public TimerStartException(string message) : base(message) { }
    }
    #endregion

    #region Timer Class
    /// <summary>
    /// Periodic timer with the multimedia timer's members. It ticks on its own background thread;
    /// ticks never overlap, and a late tick is not followed by a burst of catch-up ticks.
    /// </summary>
    public sealed class Timer : IDisposable
    {
        private Thread thread;
        private readonly AutoResetEvent wake = new AutoResetEvent(false);
        private volatile bool running;
        private bool disposed;
        private int period = 10;
        private int resolution = 1;

        /// <summary>
        /// Multimedia timer limits: 1 ms to 1000000 ms.
        /// </summary>
        public static TimerCaps Capabilities { get; } = new TimerCaps { periodMin = 1, periodMax = 1000000 };

        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler Tick;

        public TimerMode Mode { get; set; } = TimerMode.Periodic;

        public bool IsRunning => running;

        /// <summary>
        /// When set, Tick is raised on that object's thread through BeginInvoke.
        /// </summary>
        public System.ComponentModel.ISynchronizeInvoke SynchronizingObject { get; set; }

        public int Period
        {
            get { return period; }
            set
            {
                if (value < Capabilities.periodMin || value > Capabilities.periodMax)
                {
                    throw new ArgumentOutOfRangeException("Period", value, "Multimedia Timer period out of range.");
                }
                period = value;
            }
        }

        public int Resolution
        {
            get { return resolution; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Resolution", value, "Multimedia timer resolution out of range.");
                }
                resolution = value;
            }
        }

        public void Start()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Timer");
            }
            if (running)
            {
                return;
            }
            running = true;
            thread = new Thread(Run) { IsBackground = true, Name = "Multimedia.Timer", Priority = ThreadPriority.AboveNormal };
            thread.Start();
            Started?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            if (!running)
            {
                return;
            }
            running = false;
            wake.Set();
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        private void Run()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            long next = period;
            // A thread left from an earlier Start ends once a newer one has replaced it.
            while (running && thread == Thread.CurrentThread)
            {
                long wait = next - clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    wake.WaitOne((int)wait);
                    continue;
                }
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    SynchronizingObject.BeginInvoke(new EventHandler(OnTick), new object[] { this, EventArgs.Empty });
                }
                else
                {
                    OnTick(this, EventArgs.Empty);
                }
                if ((Mode & TimerMode.Periodic) == 0)
                {
                    running = false;
                    break;
                }
                next = Math.Max(next + period, clock.ElapsedMilliseconds);
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            Tick?.Invoke(sender, e);
        }

        public void Dispose()
        {
            if (!disposed)
            {
                Stop();
                disposed = true;
            }
        }
    }
    #endregion
}
