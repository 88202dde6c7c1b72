/*
 * Converts WPF Color values to and from packed 32-bit integers, with alpha, red, green and blue
 * placed from the highest byte to the lowest, and to and from hex strings through that integer
 * form.
 */
using System;
using System.Windows.Media;

namespace Common
{
    public static class ColorExtensions
    {
        public static Color AsColor(this int value) => Color.FromArgb(value.Byte(3), value.Byte(2), value.Byte(1), value.Byte(0));

        public static Color AsColor(this uint value) => Color.FromArgb(value.Byte(3), value.Byte(2), value.Byte(1), value.Byte(0));

        /// <summary>
        /// Shifting alpha into the top byte means any alpha of 128 or more gives a negative int.
        /// </summary>
        public static int AsInt(this Color value) => (value.A << 24) + (value.R << 16) + (value.G << 8) + value.B;

        public static uint AsUInt(this Color value) => (uint)value.AsInt();

        public static String ToHexString(this Color value) => "#" + value.AsInt().ToHexString();

        /// <summary>
        /// A leading '#' is stripped before parsing, and an empty string converts the value 0.
        /// </summary>
        public static Color ToHexColor(this String value) => (value.IsEmpty() ? 0 : value[0] == '#' ? value.Substring(1).ToHexInt(0) : value.ToHexInt(0)).AsColor();

        /// <summary>
        /// Set alpha to current color.
        /// </summary>
        public static Color WithAlpha(this Color color, Byte a) => Color.FromArgb(a, color.R, color.G, color.B);
    }
}
