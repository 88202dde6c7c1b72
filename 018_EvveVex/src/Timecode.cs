using System;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// Times as "hh:mm:ss" and fades as seconds, with the fraction of a second shown at a rate:
    /// 100 gives hundredths after '.', 25 or 30 give frames after ':', 0 gives no fraction.
    /// A negative rate means the current TimeRate or FadeRate.
    /// </summary>
    public static class Timecode
    {
        public static int TimeRate = 100;
        public static int FadeRate = 100;

        public static string MakeTime(this TimeSpan time, int rate = -1)
        {
            if (rate < 0)
                rate = TimeRate;
            string sign = time < TimeSpan.Zero ? "-" : "";
            time = time.Duration();
            string text = sign + ((int)time.TotalHours).ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            return text + Fraction(time, rate);
        }

        public static string MakeFade(this TimeSpan fade, int rate = -1)
        {
            if (rate < 0)
                rate = FadeRate;
            string sign = fade < TimeSpan.Zero ? "-" : "";
            fade = fade.Duration();
            return sign + ((long)fade.TotalSeconds).ToString(CultureInfo.InvariantCulture) + Fraction(fade, rate);
        }

        // Frames or hundredths of the second's remainder, truncated
        private static string Fraction(TimeSpan time, int rate)
        {
            if (rate <= 0)
                return "";
            long part = time.Ticks % TimeSpan.TicksPerSecond * rate / TimeSpan.TicksPerSecond;
            return (rate == 100 ? "." : ":") + part.ToString("00");
        }

        /// <summary>
        /// Reads "[[hh:]mm:]ss[.fraction]" or "hh:mm:ss:ff" with frames at the rate. Text that is
        /// no time gives zero.
        /// </summary>
        public static TimeSpan ScanTime(this string text, int rate = -1)
        {
            if (rate <= 0)
                rate = TimeRate;
            if (string.IsNullOrWhiteSpace(text))
                return TimeSpan.Zero;
            text = text.Trim();
            bool negative = text.StartsWith("-");
            string[] parts = text.TrimStart('-').Split(':');
            if (parts.Length > 4)
                return TimeSpan.Zero;
            long frames = 0;
            int count = parts.Length;
            if (count == 4)
            {
                if (!long.TryParse(parts[3], NumberStyles.None, CultureInfo.InvariantCulture, out frames))
                    return TimeSpan.Zero;
                count = 3;
            }
            double seconds;
            if (!double.TryParse(parts[count - 1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out seconds))
                return TimeSpan.Zero;
            for (int i = count - 2, factor = 60; i >= 0; i--, factor *= 60)
            {
                long value;
                if (!long.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out value))
                    return TimeSpan.Zero;
                seconds += value * factor;
            }
            var time = TimeSpan.FromTicks((long)Math.Round(seconds * TimeSpan.TicksPerSecond) + frames * TimeSpan.TicksPerSecond / rate);
            return negative ? time.Negate() : time;
        }

        /// <summary>
        /// Reads seconds as "ss[.fraction]" or "ss:ff" with frames at the rate, limited to
        /// maxSeconds. Text that is no fade gives zero.
        /// </summary>
        public static TimeSpan ScanFade(this string text, int rate = -1, int maxSeconds = int.MaxValue)
        {
            if (rate <= 0)
                rate = FadeRate;
            if (string.IsNullOrWhiteSpace(text))
                return TimeSpan.Zero;
            string[] parts = text.Trim().Split(':');
            double seconds;
            long frames = 0;
            if (parts.Length > 2
                || !double.TryParse(parts[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out seconds)
                || parts.Length == 2 && !long.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out frames))
                return TimeSpan.Zero;
            var fade = TimeSpan.FromTicks((long)Math.Round(seconds * TimeSpan.TicksPerSecond) + frames * TimeSpan.TicksPerSecond / rate);
            var max = TimeSpan.FromSeconds(maxSeconds);
            return fade > max ? max : fade;
        }
    }
}
