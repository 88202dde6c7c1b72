/*
 * Adjusts, clamps and compares WPF Size values one dimension at a time, reusing the numeric Minv,
 * Maxv and Distance helpers.
 */
using System;
using System.Windows;

namespace Common
{
    public static class SizeExtensions
    {
        /// <summary>
        /// Each dimension is clamped at zero because Size rejects negative values; (10,4) with dx
        /// -15 gives width 0.
        /// </summary>
        public static Size Add(this Size value, double dx, double dy) =>
            new((value.Width + dx).Maxv(0d), (value.Height + dy).Maxv(0d));

        /// <summary>
        /// The result can take its width from one size and its height from the other.
        /// </summary>
        public static Size Maxv(this Size one, Size two) => new(one.Width.Maxv(two.Width), one.Height.Maxv(two.Height));

        public static Size Minv(this Size one, Size two) => new(one.Width.Minv(two.Width), one.Height.Minv(two.Height));

        /// <summary>
        /// Both dimensions must satisfy the relation, so (1,5) and (2,3) are neither Lt nor GtE of
        /// each other.
        /// </summary>
        public static Boolean Lt(this Size one, Size two) => one.Width < two.Width && one.Height < two.Height;

        public static Boolean LtE(this Size one, Size two) => one.Width <= two.Width && one.Height <= two.Height;

        public static Boolean Gt(this Size one, Size two) => one.Width > two.Width && one.Height > two.Height;

        public static Boolean GtE(this Size one, Size two) => one.Width >= two.Width && one.Height >= two.Height;

        public static Boolean HasInfinity(this Size value) => Double.IsInfinity(value.Width) || Double.IsInfinity(value.Height);

        /// <summary>
        /// Unlike HasInfinity, which needs either dimension infinite, this needs both.
        /// </summary>
        public static Boolean IsInfinity(this Size value) => Double.IsInfinity(value.Width) && Double.IsInfinity(value.Height);

        public static Double MinDimension(this Size value) => Math.Min(value.Width, value.Height);

        public static Double MaxDimension(this Size value) => Math.Max(value.Width, value.Height);

        /// <summary>
        /// The larger of the two dimension differences: (10,4) against (7,9) gives max(3,5) = 5.
        /// </summary>
        public static Double Distance(this Size one, Size two) => ((Double)one.Width.Distance(two.Width)).Maxv(one.Height.Distance(two.Height));
    }
}
