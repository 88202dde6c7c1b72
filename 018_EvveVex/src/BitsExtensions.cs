// Integer bits extensions
//
// Conversions and shifts: byte/sbyte, short/ushort, int/uint, long/ulong

namespace Common
{
    public static class BitsExtensions
    {
        // Bits
        //
        // Get a 4-byte part of the value
        public static int Lo(this long value)
        {
            // The cast keeps the bit pattern, so a low half of 0xFFFFFFFF gives -1.
            return (int)(value & 0xffffffff);
        }

        // Get a 4-byte part of the value
        public static int Hi(this long value)
        {
            // The shift is arithmetic, so this is the signed high half.
            return (int)(value >> 32);
        }

        // Convert a 4-byte value in low bytes to high
        public static long ToHi(this int value)
        {
            return (long)value << 32;
        }

        // Convert a 4-byte value in low bytes to high
        public static long ToHi(this uint value)
        {
            return (long)value << 32;
        }

        // Replace a 4-byte part of the value
        public static long SetLo(this long res, int value)
        {
            // Casting to uint first stops a negative value from sign-extending into the high half.
            return res = (res & ~0xffffffffL) | (uint)value;
        }

        // Replace a 4-byte part of the value
        public static long SetHi(this long res, int value)
        {
            // The high half is overwritten completely, so sign extension from the cast does no
            // harm.
            return res = (res & 0xffffffffL) | ((long)value << 32);
        }

        // Shift left or right with a single argument, recommended for left shifts with non-constant arguments
        // (int)y.Shift(-x) = (int)(y >> x)
        // (long)y.Shift(-x) = (long)(y >> x)
        public static int Shift(this int value, int cnt)
        {
            // C# masks shift counts (5 bits for int), so a count of 32 or more wraps instead of
            // giving zero.
            return cnt < 0 ? value >> -cnt : value << cnt;
        }

        // Shift left or right with a single argument, recommended for left shifts with non-constant arguments
        // y.Shift(-x) = (y >> x)
        public static long Shift(this long value, int cnt)
        {
            return cnt < 0 ? value >> -cnt : value << cnt;
        }

        // Byte extraction
        public static byte Byte(this int value, int n)
        {
            // n is the byte index from 0 for the lowest; for int, n of 4 or more wraps through
            // shift masking.
            return (byte)((value >> n * 8) & 0xff);
        }

        // Byte extraction
        public static byte Byte(this uint value, int n)
        {
            return (byte)((value >> n * 8) & 0xff);
        }

        // Byte extraction
        public static byte Byte(this long value, int n)
        {
            return (byte)((value >> n * 8) & 0xff);
        }
    }
}
