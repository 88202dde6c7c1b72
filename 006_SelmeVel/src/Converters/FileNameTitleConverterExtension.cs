/*
 * Builds a window title from three bound values (a file path, a modified flag and an instance
 * number) for a multi-binding. The same object acts as the XAML markup extension and as the
 * converter.
 */
using SelmeVel.Localization;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace SelmeVel.Converters
{
    /// <summary>
    /// Конвертер имя файла -> заголовок окна
    /// </summary>
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    [ValueConversion(typeof(String), typeof(String))]
    internal class FileNameTitleConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Не требуется обновление
        /// </summary>
        private object[] _nothing = new object[] { Binding.DoNothing, Binding.DoNothing, Binding.DoNothing };

        /// <summary>
        /// Конструктор
        /// </summary>
        public FileNameTitleConverterExtension()
        {
        }

        /// <summary>
        /// Returning the instance itself makes the extension object the converter, so XAML needs no
        /// separate converter resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Имя файла, признак изменений, номер инстанса -> заголовок окна
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than exactly three values with a bool in the second slot yields the
            // bare localized title. This includes an unset binding value, which is not a bool.
            if ((values == null) || (values.Length != 3) || (!(values[1] is bool)))
            {
                return Localization.Helper.ResolveString("Title_Main");
            }
            //
            String instNum = values[2].ToString();
            //
            String fileName = String.Empty;
            try
            {
                // Only the last path segment is shown. A null first value, or a path the framework
                // rejects, throws, and the catch falls back to the title plus the instance number.
                fileName = System.IO.Path.GetFileName(values[0].ToString());
            }
            catch (Exception)
            {
                return String.Format("{0} #{1}", Localization.Helper.ResolveString("Title_Main"), instNum);
            }
            // Example: with title T, instance 2, path C:\data\proj.xml and flag true, the result
            // is "T #2 - proj.xml*". With the flag false, the asterisk is dropped.
            return String.Format("{0} #{1} - {2}{3}", Localization.Helper.ResolveString("Title_Main"), instNum, fileName, ((bool)values[1] == true) ? "*" : String.Empty);
        }

        /// <summary>
        /// Обратное преобразование не выполняется
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns the preset array of three DoNothing markers, so changes to the title never
            // write back to the sources.
            return _nothing;
        }
    }
}
