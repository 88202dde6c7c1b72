using System.Collections.Generic;

namespace EvveVex
{
    /// <summary>
    /// Builds a TransString from parts: a TransString part is translated when the text is read,
    /// any other part is shown as it is. '-' adds a space before the part.
    /// </summary>
    public class TSM
    {
        private readonly List<object> _parts = new List<object>();

        public static TSM New
        {
            get { return new TSM(); }
        }

        public static readonly TransString NL = TransString.NewLine;

        public int Count
        {
            get { return _parts.Count; }
        }

        public TSM Add(object part)
        {
            if (part != null)
                _parts.Add(part);
            return this;
        }

        // Separator only between parts
        public TSM Sep(object separator)
        {
            return _parts.Count > 0 ? Add(separator) : this;
        }

        public TSM SepLine()
        {
            return Sep(NL);
        }

        public static TSM operator +(TSM tsm, object part)
        {
            return tsm.Add(part);
        }

        public static TSM operator -(TSM tsm, object part)
        {
            return tsm.Sep(" ").Add(part);
        }

        // The text in the program's own language
        public string Default
        {
            get { return ((TransString)this).Default; }
        }

        public static implicit operator TransString(TSM tsm)
        {
            return tsm == null ? null : TransString.Concat(tsm._parts.ToArray());
        }

        public static implicit operator string(TSM tsm)
        {
            return tsm == null ? null : ((TransString)tsm).Translation;
        }

        public override string ToString()
        {
            return this;
        }
    }
}
