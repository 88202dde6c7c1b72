/*
 * Clamps comparable values against bounds, and builds narrowing conversions on that clamping so
 * out-of-range numbers saturate instead of wrapping; also converts between bool and int and gives
 * absolute differences.
 */
using System;

namespace Common
{
    /// <summary>
    /// This is done in highly generalized way for better expresiveness and separation of number types handling and logic.
    /// </summary>
    public static class NumericExtensions
    {
        /// <summary>
        /// Returns the smaller of the two, so the argument works as an upper bound; on a tie the
        /// original value comes back.
        /// </summary>
        public static T Minv<T>(this T value, T maxValue) where T : IComparable<T>
        {
            if (value.CompareTo(maxValue) > 0)
                return maxValue;
            return value;
        }

        /// <summary>
        /// Returns the larger of the two, so the argument works as a lower bound.
        /// </summary>
        public static T Maxv<T>(this T value, T minValue) where T : IComparable<T>
        {
            if (value.CompareTo(minValue) < 0)
                return minValue;
            return value;
        }

        /// <summary>
        /// The minimum is tested first, so if minValue exceeds maxValue every result is one of the
        /// two bounds.
        /// </summary>
        public static T Limit<T>(this T value, T minValue, T maxValue) where T : IComparable<T>
        {
            if (value.CompareTo(minValue) < 0)
                return minValue;
            if (value.CompareTo(maxValue) > 0)
                return maxValue;
            return value;
        }

        /// <summary>
        /// Saturates before casting: 300 becomes 255 and -5 becomes 0.
        /// </summary>
        public static byte ToByte(this int value) => (byte)value.Limit(0, 255);

        public static byte ToByte(this long value) => (byte)value.Limit(0, 255);

        public static int ToInt(this long value) => (int)value.Limit(Int32.MinValue, Int32.MaxValue);

        public static int ToInt(this bool value) => value ? 1 : 0;

        public static bool ToBool(this int value) => value != 0;

        public static int Distance(this int value, int to) => Math.Abs(value - to);

        public static long Distance(this long value, long to) => Math.Abs(value - to);

        public static double Distance(this double value, double to) => Math.Abs(value - to);
    }
}
