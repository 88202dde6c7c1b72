/*
 * Holds a process-wide change counter that callers advance with Next, plus an optional hook that
 * Log forwards messages to.
 */
using System;

namespace Common
{
    public static class GlobalChangeCount
    {
        private static Int32 _ChangeCount = 1;
        public static Int32 ChangeCount { get { return _ChangeCount; } }
        public static void Next()
        {
            // Wraps from Int32.MaxValue back to 1, so the count stays positive and never returns
            // to zero.
            _ChangeCount = _ChangeCount == Int32.MaxValue ? 1 : _ChangeCount + 1;
        }

        public static Action<String> LogAction = null;
        public static void Log(String message)
        {
            // With no hook assigned, the message is silently dropped.
            if (LogAction != null)
                LogAction(message);
        }
    }
}
