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
}
