using System;
using System.Linq;

namespace EvveVex
{
    /// <summary>
    /// A text shown in the current language. "#Key#Default text" names its key; "#Default text" uses
    /// the text as its key; a text without '#' is shown as it is. Texts joined by TSM, Join or
    /// Format are translated part by part each time they are read.
    /// </summary>
    public class TransString
    {
        public readonly string Key;
        // Makes the text: translated (true) or default (false)
        private readonly Func<bool, string> _text;

        public static readonly TransString None = Untranslatable("");
        public static readonly TransString NewLine = Untranslatable(Environment.NewLine);

        private TransString(Func<bool, string> text)
        {
            _text = text;
        }

        public TransString(string text)
        {
            string def = text;
            if (text != null && text.Length > 0 && text[0] == '#')
            {
                int end = text.IndexOf('#', 1);
                Key = end < 0 ? text.Substring(1) : text.Substring(1, end - 1);
                def = end < 0 ? Key : text.Substring(end + 1);
            }
            string key = Key;
            _text = translated => translated && key != null ? TranslationManager.CurrentTranslation.Translate(key, def) : def;
        }

        public static TransString Untranslatable(string text)
        {
            return new TransString(translated => text);
        }

        // Joins parts: a TransString part is translated, any other part is shown as it is
        internal static TransString Concat(object[] parts)
        {
            return new TransString(translated => string.Concat(parts.Select(p => PartText(p, translated))));
        }

        private static string PartText(object part, bool translated)
        {
            var text = part as TransString;
            return text == null ? Convert.ToString(part) : text._text(translated);
        }

        // The text in the program's own language
        public string Default
        {
            get { return _text(false); }
        }

        // The text in the current language
        public string Translation
        {
            get { return _text(true); }
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Default);
        }

        // The text used as format for the arguments
        public TransString Format(params object[] args)
        {
            return new TransString(translated => string.Format(_text(translated),
                args.Select(a => a is TransString ? PartText(a, translated) : a).ToArray()));
        }

        // The non-empty texts with the separator between them
        public static TransString Join(string separator, params TransString[] values)
        {
            var parts = values.Where(v => v != null && !v.IsEmpty())
                .SelectMany((v, i) => i == 0 ? new object[] { v } : new object[] { separator, v });
            return Concat(parts.ToArray());
        }

        public static TransString JoinLines(params TransString[] values)
        {
            return Join(Environment.NewLine, values);
        }

        public static implicit operator TransString(string text)
        {
            return text == null ? null : new TransString(text);
        }

        // A text built with SM is shown as it is
        public static implicit operator TransString(Common.SM text)
        {
            return text == null ? null : Untranslatable(text);
        }

        public static implicit operator string(TransString text)
        {
            return text == null ? null : text.Translation;
        }

        public override string ToString()
        {
            return Translation;
        }
    }
}
