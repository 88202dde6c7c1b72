/*
 * Float version of the two-decimal converter, built on SingleConverter. It parses with the
 * invariant culture first and falls back to the converter's default culture. Parsed values near a
 * listed frame rate are snapped to the exact constant, and floats are shown with two decimals.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SLIniEditorUI_NET
{
    //コンバータ
    public class TitleFloatConverter : System.ComponentModel.TypeConverter
    {
        private readonly System.ComponentModel.SingleConverter baseConverter =
            new System.ComponentModel.SingleConverter();

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return baseConverter.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return baseConverter.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// The invariant culture is tried first here, which is the reverse of TitleDoubleConverter.
        /// So "29.97" reads as a decimal number even under a culture that uses ',' as its
        /// separator.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object obj = null;

            try
            {
                obj = baseConverter.ConvertFrom(context, CultureInfo.InvariantCulture, value);
            }
            catch (Exception)
            {
                try
                {
                    obj = baseConverter.ConvertFrom(value);
                }
                catch (Exception)
                {
                }
            }

            if (obj == null)
                obj = baseConverter.ConvertFrom(context, culture, value);

            // ここから追加
            if (obj != null && obj is float)
                obj = TryGetNTSCStandartRate((float)obj);
            // ここまで追加

            return obj;
        }

        /// <summary>
        /// The float is compared against double constants, and a match returns that double constant
        /// in place of the float.
        /// </summary>
        private object TryGetNTSCStandartRate(float d)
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
        /// Floats always show two decimals with a '.' separator. Any other conversion goes to
        /// SingleConverter with the invariant culture.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ( value is float && destinationType == typeof(string) )
                return ((float)value).ToString("F2", CultureInfo.InvariantCulture);

            return baseConverter.ConvertTo(context, CultureInfo.InvariantCulture, value, destinationType);
        }
    }

}
