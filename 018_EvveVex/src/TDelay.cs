using System;

namespace EvveVex
{
    /// <summary>
    /// Holds back the program's background checks: Delay sets when they may run next, Check
    /// tells whether that time has come.
    /// </summary>
    public static class TDelay
    {
        private static DateTime _next = DateTime.MinValue;

        public static void Delay(double seconds)
        {
            _next = DateTime.UtcNow + TimeSpan.FromSeconds(seconds);
        }

        public static bool Check()
        {
            return DateTime.UtcNow >= _next;
        }
    }
}
