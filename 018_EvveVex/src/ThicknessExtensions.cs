/*
 * Totals Thickness sides, shrinks or grows a Rect by a Thickness or a uniform amount, and measures
 * how far two thicknesses differ.
 */
using System;
using System.Windows;

namespace Common
{
    public static class ThicknessExtensions
    {
        public static double Width(this Thickness th) => th.Left + th.Right;

        public static double Height(this Thickness th) => th.Top + th.Bottom;

        /// <summary>
        /// The origin moves inward while width and height clamp at zero, since Rect rejects
        /// negative sizes; a 10-wide rect thinned by 4 each side becomes 2 wide.
        /// </summary>
        public static Rect Thin(this Rect rect, Thickness th) => new(rect.Left + th.Left, rect.Top + th.Top,
            Math.Max(0.0, rect.Width - th.Left - th.Right), Math.Max(0.0, rect.Height - th.Top - th.Bottom));
        public static Rect Thin(this Rect rect, Double d) => new(rect.Left + d, rect.Top + d,
            Math.Max(0.0, rect.Width - d * 2), Math.Max(0.0, rect.Height - d * 2));

        /// <summary>
        /// Unlike the Double overload, this applies no zero clamp to the grown size.
        /// </summary>
        public static Rect Thick(this Rect rect, Thickness th) => new(rect.Left - th.Left, rect.Top - th.Top,
            rect.Width + th.Left + th.Right, rect.Height + th.Top + th.Bottom);

        public static Rect Thick(this Rect rect, Double d) => new(rect.Left - d, rect.Top - d,
            Math.Max(0.0, rect.Width + d * 2), Math.Max(0.0, rect.Height + d * 2));

        /// <summary>
        /// The largest per-side difference, so thicknesses differing only on one side still
        /// register.
        /// </summary>
        public static Double Distance(this Thickness one, Thickness two) => (Double)one.Left.Distance(two.Left)
               .Maxv(one.Top.Distance(two.Top))
               .Maxv(one.Right.Distance(two.Right))
               .Maxv(one.Bottom.Distance(two.Bottom));
    }
}
