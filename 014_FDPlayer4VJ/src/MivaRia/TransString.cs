/*
 * Holds a display string as a default text plus a translation, and picks which one to show from
 * the stored translation and the languages Translator reports. Strings convert to and from it
 * implicitly, so it can stand wherever a string is used.
 */
using System.Windows;

namespace MivaRia
{
    public class TransString
    {
        protected string _Default;
        protected string _Translation;
        public FrameworkElement LinkedElem;

        /// <summary>
        /// Sets the element associated with the given string.
        /// </summary>
        public static void LinkTo(FrameworkElement LinkedElem, TransString ts)
        {
            ts.LinkedElem = LinkedElem;
        }

        public TransString(string def)
            : this(def, "")
        {
        }

        public TransString(string def, string _Translation)
        {
            _Default = def;
            this._Translation = _Translation;
        }

        public string Default
        {
            get
            {
                // A leading '#' is dropped from the default text, so "#Open" reads as "Open".
                if (_Default != null && _Default.Length > 0 && _Default[0] == '#')
                    return _Default.Substring(1);
                return _Default;
            }
        }

        public string Translation
        {
            get
            {
                // When the current language has the default language's LCID, the default text is
                // used in place of the stored translation.
                if (Translator.CurrentLanguage.LCID == Translator.DefaultLanguage.LCID)
                    return Default;
                return _Translation;
            }
            set
            {
                _Translation = value;
            }
        }

        /// <summary>
        /// A null TransString converts to a null string.
        /// </summary>
        public static implicit operator string(TransString value)
        {
            if (value != null)
                return value.ToString();
            return null;
        }

        public static implicit operator TransString(string value)
        {
            return new TransString(value);
        }

        public override string ToString()
        {
            // With no translation set the default text is shown, so new TransString("Save") reads
            // as "Save".
            if (_Translation != "")
                return Translation;
            return Default;
        }
    }
}
