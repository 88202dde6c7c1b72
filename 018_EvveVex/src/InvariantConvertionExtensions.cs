/*
 * Converts between strings and bool, int, long, double, hex integers, TimeSpan, DateTime,
 * DateTimeOffset and enums without depending on the current culture. Most types come as a
 * TryParse-style method plus a To... wrapper that returns a caller-given default when parsing
 * fails. Time values print through the private TimeSpanSigned, which separates the sign from the
 * magnitude, and parse through the private Parser, created fresh for each call, which fills its
 * fields as its scans succeed. GetDateTimeOffset runs GetDateTime (GetDate, then an optional
 * GetTimeSpan) and then GetOffset, so the three parts must appear in that order in the text.
 */
using System;
using System.Globalization;

// Invariant conversion to and from string, bool, int, long and double

namespace Common
{
    public static class InvariantConvertionExtensions
    {
        // bool
        public static string ToIString(this bool value)
        {
            // bool.ToString gives "True" or "False", which TryParse below reads back.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool TryParse(this string value, out bool ret)
        {
            // bool.TryParse accepts True or False in any letter case with surrounding white space;
            // null, empty or other text fails, so ToIBool returns def.
            return bool.TryParse(value, out ret);
        }

        public static bool ToIBool(this string value, bool def = false)
        {
            bool res;
            return value.TryParse(out res) ? res : def;
        }

        // int (4-byte)
        public static string ToIString(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool TryParse(this string value, out int ret)
        {
            // NumberStyles.Integer allows surrounding white space and a leading sign but no group
            // separator or decimal point, so "1,000" and "1.0" both fail and ToIInt returns def.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ret);
        }

        public static int ToIInt(this string value, int def = 0)
        {
            int res;
            return value.TryParse(out res) ? res : def;
        }

        // long (8-byte)
        public static string ToIString(this long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool TryParse(this string value, out long ret)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ret);
        }

        public static long ToILong(this string value, long def = 0)
        {
            long res;
            return value.TryParse(out res) ? res : def;
        }

        // double
        public static string ToIString(this double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool TryParse(this string value, out double ret)
        {
            // NumberStyles.Float allows a sign, a decimal point and an exponent such as "1.5e3",
            // but no group separators; the invariant culture fixes '.' as the decimal separator.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out ret);
        }

        public static double ToIDouble(this string value, double def = 0)
        {
            double res;
            return value.TryParse(out res) ? res : def;
        }

        // double to string with fixed number of decimals
        public static string ToFixed(this double value, int digits)
        {
            // Rounding works by scaling to a long: with digits 1, the value 1.25 becomes 12.5 +
            // 0.5 = 13, giving integer part 1 and fraction 3, so the result is "1.3". A negative
            // digits count keeps the same precision but drops trailing zeroes.
            SM sm = "";

            // Minus sign
            if (value < 0)
            {
                sm.Add('-');
                // Working on the magnitude makes the + 0.5 rounding go away from zero for negative
                // values too, so -1.25 with one digit gives "-1.3".
                value = -value;
            }

            bool trim_trailing_zeroes = false;

            // Negative number of decimals if to trim trailing zeroes
            if (digits < 0)
            {
                trim_trailing_zeroes = true;
                digits = -digits;
            }

            // Scale factor
            long scale = 1;
            // scale is 10 to the power of digits; for example, digits 3 gives 1000.
            for (int i = digits; i > 0; i--)
                scale *= 10;

            // Scaled value, round up at half
            long scaled = (long)(value * scale + 0.5);

            // Integer part
            sm.Add(scaled / scale);

            // Handle zero decimals specially
            if (digits == 0)
                return sm;

            // Fractional part
            var frac = scaled % scale;

            // Done here if to trim trailing zeroes and zero fraction
            if (trim_trailing_zeroes && frac == 0)
                return sm;

            // Decimal separator
            sm.Add('.');

            // Fractional parts
            while (scale > 1)
            {
                // Fraction digits come out most significant first: each pass divides by the next
                // lower power of ten, and 48 is the character code of '0'. With digits -3 and
                // value 2.5, scaled is 2500 and frac is 500; the first pass emits 5, leaves frac
                // at 0 and stops, so the result is "2.5".
                scale /= 10;
                sm.Add((char)(48 + frac / scale));
                frac = frac % scale;
                if (trim_trailing_zeroes && frac == 0)
                    break;
            }

            return sm;
        }

        // Hexadecimal unsigned byte, short, int and long
        public static string ToHexString(this byte value)
        {
            // X2, X4, X8 and X16 pad to the full width of each type and print negative values in
            // two's complement, so an int -1 gives "FFFFFFFF".
            return string.Format("{0:X2}", value);
        }

        public static bool TryParseHex(this string value, out byte ret)
        {
            // Text beyond FF, such as "100", overflows a byte and fails, so ToHexByte returns def.
            return byte.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret);
        }

        public static byte ToHexByte(this string value, byte def = 0)
        {
            byte res;
            return value.TryParseHex(out res) ? res : def;
        }

        public static string ToHexString(this short value)
        {
            return string.Format("{0:X4}", value);
        }

        public static bool TryParseHex(this string value, out short ret)
        {
            return short.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret);
        }

        public static short ToHexShort(this string value, short def = 0)
        {
            short res;
            return value.TryParseHex(out res) ? res : def;
        }

        public static string ToHexString(this int value)
        {
            return string.Format("{0:X8}", value);
        }

        public static bool TryParseHex(this string value, out int ret)
        {
            // NumberStyles.HexNumber accepts hex digits with surrounding white space but no sign
            // or "0x" prefix. Digits that fill the top bit give a negative value, so "FFFFFFFF"
            // parses to -1, matching ToHexString.
            return int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret);
        }

        public static int ToHexInt(this string value, int def = 0)
        {
            int res;
            return value.TryParseHex(out res) ? res : def;
        }

        public static string ToHexString(this long value)
        {
            return string.Format("{0:X16}", value);
        }

        public static bool TryParseHex(this string value, out long ret)
        {
            return long.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret);
        }

        public static long ToHexLong(this string value, long def = 0)
        {
            long res;
            return value.TryParseHex(out res) ? res : def;
        }

        // TimeSpan, DateTime and DateTimeOffset converstions
        // - As rectangular ISO8601 notation, yyyy-MM-dd HH:mm:ss.fff +HH:mm
        // - Fractions of seconds and offset may be omitted or value has limited fractions
        // - TimeSpan is signed, DateTime must not have sign
        //
        // TimeSpan string conversions
        private struct TimeSpanSigned
        {
            /// <summary>
            /// Value holds the non-negative magnitude, and Sign is "-" for negative spans or null
            /// otherwise; string.Format prints null as nothing.
            /// </summary>
            public TimeSpan Value;
            public string Sign;

            public TimeSpanSigned(TimeSpan value)
            {
                if (value.Ticks < 0)
                {
                    Value = value.Negate();
                    Sign = "-";
                }
                else
                {
                    Value = value;
                    Sign = null;
                }
            }

            public string SecString()
            {
                // Days are folded into hours, so hours may exceed 23: 1 day, 2 h, 3 min and 4 s
                // give "26:03:04", and -90 s gives "-00:01:30".
                return string.Format("{0}{1:d2}:{2:d2}:{3:d2}", Sign, Value.Days * 24 + Value.Hours, Value.Minutes, Value.Seconds);
            }

            public string SsString()
            {
                // Hundredths are truncated, not rounded, so 129 ms prints as ".12".
                return string.Format("{0}{1:d2}:{2:d2}:{3:d2}.{4:d2}", Sign, Value.Days * 24 + Value.Hours, Value.Minutes, Value.Seconds, Value.Milliseconds / 10);
            }

            public string MsString()
            {
                return string.Format("{0}{1:d2}:{2:d2}:{3:d2}.{4:d3}", Sign, Value.Days * 24 + Value.Hours, Value.Minutes, Value.Seconds, Value.Milliseconds);
            }

            public string HmString()
            {
                return string.Format("{0}{1:d2}:{2:d2}", Sign, Value.Days * 24 + Value.Hours, Value.Minutes);
            }

            public string Offset()
            {
                // Offsets always carry a sign, '+' when non-negative, and start with a space so
                // they can follow a date-time string directly; 5 h 30 min gives " +05:30".
                return string.Format(" {0}{1:d2}:{2:d2}", Sign ?? "+", Value.Days * 24 + Value.Hours, Value.Minutes);
            }

            public string ShortOffset()
            {
                // This is the same as Offset without the colon, so -8 h gives " -0800".
                return string.Format(" {0}{1:d2}{2:d2}", Sign ?? "+", Value.Days * 24 + Value.Hours, Value.Minutes);
            }
        }

        public static string SecString(this TimeSpan value)
        {
            var ts = new TimeSpanSigned(value);
            return ts.SecString();
        }

        public static string SsString(this TimeSpan value)
        {
            var ts = new TimeSpanSigned(value);
            return ts.SsString();
        }

        public static string MsString(this TimeSpan value)
        {
            var ts = new TimeSpanSigned(value);
            return ts.MsString();
        }

        public static string HmString(this TimeSpan value)
        {
            var ts = new TimeSpanSigned(value);
            return ts.HmString();
        }

        // Only offset, " [+-]hh:mm"
        public static string OffsetString(this TimeSpan value)
        {
            var ts = new TimeSpanSigned(value);
            return ts.Offset();
        }

        // Only offset, " [+-]hhmm"
        public static string ShortOffsetString(this TimeSpan value)
        {
            var ts = new TimeSpanSigned(value);
            return ts.ShortOffset();
        }

        private class Parser : StringParser
        {
            /// <summary>
            /// The fields are filled by the scans as parsing proceeds and are then read by Result,
            /// ResultOffset and GetDate; one Parser instance serves one input string.
            /// </summary>
            public int Year;
            public int Month;
            public int Day;
            public int Days;
            public int Hours;
            public int Minutes;
            public int Seconds;
            public int Milliseconds;

            public Parser(string value)
                : base(value)
            {
            }

            public TimeSpan Result()
            {
                var ret = new TimeSpan(Days, Hours, Minutes, Seconds, Milliseconds);
                // The scanned Sign negates the whole span, days included.
                return Sign ? ret.Negate() : ret;
            }

            public TimeSpan ResultOffset()
            {
                // Only hours and minutes form an offset; all other fields are ignored here.
                var ret = new TimeSpan(Hours, Minutes, 0);
                return Sign ? ret.Negate() : ret;
            }

            public bool GetOffset(out TimeSpan value)
            {
                // SkipSp, ScanSign and the two numbers around ':' must all succeed in order,
                // matching the " +05:30" form that OffsetString writes.
                if (SkipSp() && ScanSign() && ScanInt(out Hours)
                    && ScanChar(':') && ScanInt(out Minutes))
                {
                    value = ResultOffset();
                    return true;
                }
                value = TimeSpan.Zero;
                return false;
            }

            // [-][d.]hh:mm:ss[.fff]
            public bool GetTimeSpan(out TimeSpan value)
            {
                value = TimeSpan.Zero;

                // Must be numeric following optional sign
                if (!SkipSp() || !ScanSign() || !ScanInt(out Hours))
                    return false;

                // First number is days, hours follow if days
                if (ScanChar('.'))
                {
                    // A '.' right after the first number marks that number as days: in
                    // "1.02:03:04", 1 moves to Days and Hours is scanned again as 2.
                    Days = Hours;
                    if (!ScanInt(out Hours))
                        return false;
                }

                // Minutes and seconds
                if (!ScanChar(':') || !ScanInt(out Minutes) || !ScanChar(':') || !ScanInt(out Seconds))
                    return false;

                // Optional milliseconds
                if (ScanChar('.') && ScanInt(out Milliseconds))
                    Milliseconds = (int)(Milliseconds * 1000L / Power);
                else
                    Milliseconds = 0;

                // The TimeSpan constructor carries out-of-range parts into the next unit instead
                // of rejecting them, so seconds 75 become 1 min 15 s. The 1000L above keeps the
                // millisecond product in long arithmetic before the division by Power.
                value = Result();
                return true;
            }

            // date only, yyyy-MM-dd
            public bool GetDate(out DateTime value)
            {
                // DaysInMonth accounts for leap years, so February 29 passes only in leap years;
                // Year and Month are checked first because DaysInMonth throws outside 1-9999 and
                // 1-12.
                if (SkipSp() && ScanInt(out Year) && ScanChar('-') && ScanInt(out Month) && ScanChar('-') && ScanInt(out Day)
                    && Year >= 1 && Year <= 9999 && Month >= 1 && Month <= 12
                    && Day >= 1 && Day <= DateTime.DaysInMonth(Year, Month))
                {
                    // Out-of-range parts such as month 13 make the parse fail instead.
                    value = new DateTime(Year, Month, Day);
                    return true;
                }
                value = DateTime.MinValue;
                return false;
            }

            // date time or date, yyyy-MM-dd[ hh:mm:ss[.fff]]
            public bool GetDateTime(out DateTime value)
            {
                if (!GetDate(out value))
                    return false;
                TimeSpan ts;
                // The time part is optional: if GetTimeSpan fails, the date alone is the result.
                // Otherwise the span is added, so a date plus 26:00:00 ends at 02:00 on the
                // following day.
                if (GetTimeSpan(out ts))
                    value += ts;
                return true;
            }

            public bool GetDateTimeOffset(out DateTimeOffset value)
            {
                // value stays MinValue on failure; the offset is required, so a date-time without
                // one fails here.
                value = DateTimeOffset.MinValue;
                DateTime dt;
                if (!GetDateTime(out dt))
                    return false;
                TimeSpan ot;
                if (!GetOffset(out ot))
                    return false;
                // dt is built from its parts, so its Kind is Unspecified and the DateTimeOffset
                // keeps ot as the offset.
                value = new DateTimeOffset(dt, ot);
                return true;
            }
        }

        public static bool TryParse(this string value, out TimeSpan ret)
        {
            // Each call creates a new Parser, so no scan state carries over between inputs.
            var parser = new Parser(value);
            return parser.GetTimeSpan(out ret);
        }

        public static TimeSpan ToTimeSpan(this string value, TimeSpan def)
        {
            TimeSpan ret;
            return value.TryParse(out ret) ? ret : def;
        }

        public static bool TryParseOffset(this string value, out TimeSpan ret)
        {
            var parser = new Parser(value);
            return parser.GetOffset(out ret);
        }

        public static TimeSpan ToTimeSpanOffset(this string value, TimeSpan def)
        {
            TimeSpan ret;
            return value.TryParseOffset(out ret) ? ret : def;
        }

        // DateTime string conversions
        public static string HmString(this DateTime value)
        {
            // These formats use the invariant culture for separators and calendar.
            return value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        public static string SecString(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string SsString(this DateTime value)
        {
            // The ff and fff specifiers truncate to hundredths and milliseconds rather than round,
            // and HH is the 24-hour clock.
            return value.ToString("yyyy-MM-dd HH:mm:ss.ff", CultureInfo.InvariantCulture);
        }

        public static string MsString(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string DateString(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        // DateTimeOffset string conversions
        public static string HmString(this DateTimeOffset value)
        {
            // These formats print the DateTimeOffset's own clock time without the offset;
            // SsOffsetString and ToIString append the offset.
            return value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        public static string SecString(this DateTimeOffset value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string SsString(this DateTimeOffset value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.ff", CultureInfo.InvariantCulture);
        }

        public static string MsString(this DateTimeOffset value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string DateString(this DateTimeOffset value)
        {
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string SsOffsetString(this DateTimeOffset value)
        {
            // The result is a two-digit fraction followed by " +hh:mm", a form that TryParse(out
            // DateTimeOffset) reads back.
            return value.SsString() + value.Offset.OffsetString();
        }

        // DateTime parse and convert procedures
        public static bool TryParse(this string value, out DateTime ret)
        {
            var parser = new Parser(value);
            return parser.GetDateTime(out ret);
        }

        public static DateTime ToDateTime(this string value, DateTime def)
        {
            DateTime ret;
            return value.TryParse(out ret) ? ret : def;
        }

        public static bool TryParseDate(this string value, out DateTime ret)
        {
            var parser = new Parser(value);
            return parser.GetDate(out ret);
        }

        public static DateTime ToDate(this string value, DateTime def)
        {
            DateTime ret;
            return value.TryParseDate(out ret) ? ret : def;
        }

        // DateTimeOffset parse and convert procedures
        public static string ToIString(this DateTimeOffset value)
        {
            // value.DateTime is the clock time at the value's offset, not UTC, so the result
            // "yyyy-MM-dd HH:mm:ss.fff +hh:mm" together with the offset is the form that TryParse
            // below expects.
            return value.DateTime.MsString() + value.Offset.OffsetString();
        }

        public static bool TryParse(this string value, out DateTimeOffset ret)
        {
            var parser = new Parser(value);
            return parser.GetDateTimeOffset(out ret);
        }

        public static DateTimeOffset ToDateTimeOffset(this string value, DateTimeOffset def)
        {
            DateTimeOffset ret;
            return value.TryParse(out ret) ? ret : def;
        }

        // Parse enum
        public static bool TryParseEnum<T>(this string value, out T ret)
        {
            try
            {
                // ignoreCase is true, and Enum.Parse also accepts numeric text even when it names
                // no defined member, so "42" succeeds.
                ret = (T)Enum.Parse(typeof(T), value, true);
                return true;
            }
            catch { }
            // Any exception, such as from null text, an unknown name or a T that is not an enum,
            // ends up here as false with default(T).
            ret = default(T);
            return false;
        }

        public static T ToEnum<T>(this string value, T def)
        {
            T ret;
            return value.TryParseEnum(out ret) ? ret : def;
        }
    }
}
