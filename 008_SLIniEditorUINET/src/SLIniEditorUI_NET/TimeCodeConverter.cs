/*
 * Turns typed time text into a number of seconds for a property grid, and formats seconds back as
 * SMPTE text. ConvertFrom accepts plain seconds, "MM:SS" or "HH:MM:SS", and falls back to a plain
 * double parse when this fails. Any double it produces is then snapped to a listed frame-rate
 * constant when it is within 0.0001 of one.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SLIniEditorUI_NET
{
    //コンバータ
    public class TimeCodeConverter : System.ComponentModel.TypeConverter
    {
        /// <summary>
        /// This DoubleConverter does the actual number parsing and the non-string formatting.
        /// </summary>
        private readonly System.ComponentModel.DoubleConverter baseConverter =
            new System.ComponentModel.DoubleConverter();

        //60進法の基数
        private static readonly double[] bases = { 1, 60, 3600 };

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string));
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        //内部的にもっと大きい数値がとるかもしれない
        private double convert(ITypeDescriptorContext context, object value)
        {
            // This first parses with the converter's default culture. If that throws, it retries
            // with the invariant culture, and a second failure goes to the caller.
            object obj = null;

            try
            {
                obj = baseConverter.ConvertFrom(value);
            }
            catch (Exception)
            {
                //失敗したらこっちで
                obj = baseConverter.ConvertFrom(context, CultureInfo.InvariantCulture, value);
            }

            return (double)obj;
        }


        /// <summary>
        /// XX:XX:XXの形式なら変換を試みる
        /// XX秒か"XX : XX"みたいなのもOK(後から0を足してあげる)
        /// ※THETA_Sの動画が"03:00:09"みたいになってるから
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // For example, "03:00:09" splits into {"03","00","09"}, which gives 9 + 0*60 + 3*3600
            // = 10809. "1:30" gives 90, and an empty part counts as 0, so ":30" gives 30.
            object obj = null;

            try
            {
                //string形式じゃないとコロンが使えない
                //あとはnullとか
                string str = value as string;

                if (!String.IsNullOrEmpty(str))
                {
                    //分割して0からで配列に入れてく
                    string[] astr = str.Split(new Char[] { ':' });

                    // More than three parts is rejected. The catch below then sends the text to
                    // the plain double parse.
                    if (astr.Length == 0 || astr.Length > 3)
                        throw new Exception();

                    //vlue
                    double dval = 0;
                    int j = 0;
                    double bval = 0;

                    //Secだったら
                    if (!String.IsNullOrEmpty(astr[astr.Length - j - 1]))
                        bval = convert(context, astr[astr.Length - j - 1]);

                    // Seconds above 59 are rejected only when minutes are present. A bare "75" is
                    // taken as 75 seconds.
                    if (bval > 59 && astr.Length > 1)
                        throw new ArgumentException();

                    // Only the seconds part can have a fraction. The minute and hour parts use
                    // int.Parse.
                    dval += bval * bases[j++];

                    for (; j < astr.Length; j++)
                    {
                        bval = 0;
                        if (!String.IsNullOrEmpty(astr[astr.Length - j - 1]))
                            bval = int.Parse(astr[astr.Length - j - 1]);

                        // The check j < 2 limits minutes to 59, while hours have no upper bound.
                        if (bval > 59 && j < 2)
                            throw new ArgumentException();

                        dval += bval * bases[j];

                       
                    }

                    obj = dval;


                }

            }
            catch(Exception)
            {
            }

            // After a failed time-code parse, obj is still null, so the whole value is parsed once
            // more as a plain double.
            if (obj == null)
                obj = convert(context, value);

            if (obj == null)
                obj = base.ConvertFrom(context, culture, value);

            // ここから追加
            if (obj != null && obj is double)
                obj = TryGetNTSCStandartRate((double)obj);
            // ここまで追加

            return obj;
        }

        /// <summary>
        /// Values within 0.0001 of a listed rate are replaced by that full-precision constant, and
        /// any other value is returned unchanged.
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

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ( value is double && destinationType == typeof(string) )
            {
                double d = (double)value;

                // MovieInfoUtils.ToSMPTE formats the double seconds for display. Other values and
                // targets go to the DoubleConverter with the invariant culture.
                return MovieInfoUtils.ToSMPTE(d);
            }

            return baseConverter.ConvertTo(context, CultureInfo.InvariantCulture, value, destinationType);
        }
    }
}
