using System.Collections.Generic;
using System.Globalization;

namespace EvveVex
{
    /// <summary>
    /// Texts of one language by key. A key without a text here shows its default text.
    /// </summary>
    public class Translation
    {
        public readonly CultureInfo Culture;
        public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

        // Called after the current translation changes, so shown texts are set again
        public static readonly ChangedList Changed = new ChangedList();

        public Translation(CultureInfo culture)
        {
            Culture = culture;
        }

        public string Translate(string key, string def)
        {
            string text;
            return key != null && Texts.TryGetValue(key, out text) ? text : def;
        }
    }

    public static class TranslationManager
    {
        // The culture the program started with, before a translation changes it
        public static readonly CultureInfo StartingCulture = CultureInfo.CurrentCulture;

        public static Translation CurrentTranslation = new Translation(CultureInfo.CurrentUICulture);
    }
}
