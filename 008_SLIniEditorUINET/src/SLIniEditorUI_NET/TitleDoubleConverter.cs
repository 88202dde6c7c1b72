/*
 * Double converter for a property grid. It parses leniently, first in the converter's default
 * culture and then in the invariant culture. Parsed values near a listed frame rate are snapped to
 * the exact constant. Values are shown as text with two decimal places.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SLIniEditorUI_NET
{
    //コンバータ
    public class TitleDoubleConverter : System.ComponentModel.TypeConverter
    {
        private readonly System.ComponentModel.DoubleConverter baseConverter =
            new System.ComponentModel.DoubleConverter();

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return baseConverter.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return baseConverter.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// If both guarded parses fail, obj stays null, and the final call uses the caller's
        /// culture without a catch, so its exception reaches the caller.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object obj = null;

            try
            {
                obj = baseConverter.ConvertFrom(value);
            }
            catch (Exception)
            {
                try
                {
                    obj = baseConverter.ConvertFrom(context, CultureInfo.InvariantCulture, value);
                }
                catch (Exception)
                {
                }
            }

            if (obj == null)
                obj = baseConverter.ConvertFrom(context, culture, value);

            // ここから追加
            if (obj != null && obj is double)
                obj = TryGetNTSCStandartRate((double)obj);
            // ここまで追加

            return obj;
        }

        /// <summary>
        /// Snapping makes display and parsing round-trip. For example, 29.970029970029972 is shown
        /// as "29.97", and "29.97" is within 0.0001 of it, so it parses back to the same constant.
        /// </summary>
        private object TryGetNTSCStandartRate(double d)
        {
            if (Math.Abs(d - 23.976023976023978) < 0.0001)
                return 23.976023976023978;
            else if (Math.Abs(d - 29.970029970029972) < 0.0001)
                return 29.970029970029972;
            else if (Math.Abs(d - 59.940059940059944) < 0.0001)
                return 59.940059940059944;

            return d;
        }

        /// <summary>
        /// Doubles always show two decimals with a '.' separator, whatever the caller's culture.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return ((double)value).ToString("F2", CultureInfo.InvariantCulture);

            return baseConverter.ConvertTo(context, CultureInfo.InvariantCulture, value, destinationType);
        }
    }

}
