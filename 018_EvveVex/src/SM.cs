using System;
using System.Text;

namespace Common
{
    /// <summary>
    /// String maker: a mutable string builder; Add and Sep change this instance and return it,
    /// so calls can be chained.
    /// </summary>
    public class SM
    {
        private readonly StringBuilder _sb = new StringBuilder();

        public static SM New
        {
            get { return new SM(); }
        }

        public static readonly string NL = Environment.NewLine;

        public int Length
        {
            get { return _sb.Length; }
        }

        public SM Add(object value)
        {
            _sb.Append(value);
            return this;
        }

        public SM Append(object value)
        {
            return Add(value);
        }

        public SM AppendLine(string value = null)
        {
            return Add(value).AddLine();
        }

        public SM Add(char value)
        {
            _sb.Append(value);
            return this;
        }

        public SM Add(long value)
        {
            _sb.Append(value);
            return this;
        }

        public SM Add(string value)
        {
            _sb.Append(value);
            return this;
        }

        public SM AddLine()
        {
            _sb.Append(Environment.NewLine);
            return this;
        }

        public SM AddQuoted(string value)
        {
            return Add('"').Add(value).Add('"');
        }

        // Separator only between parts: nothing is added while the string is empty
        public SM Sep(string separator)
        {
            if (_sb.Length > 0)
                _sb.Append(separator);
            return this;
        }

        public SM SepLine()
        {
            return Sep(Environment.NewLine);
        }

        public static SM operator +(SM sm, string value)
        {
            return sm.Add(value);
        }

        public static SM operator +(SM sm, System.Collections.Generic.IEnumerable<char> chars)
        {
            foreach (char c in chars)
                sm.Add(c);
            return sm;
        }

        public static SM operator +(SM sm, object value)
        {
            return sm.Add(value);
        }

        // Appends with a space before the value, unless the string is still empty
        public static SM operator -(SM sm, object value)
        {
            return sm.Sep(" ").Add(value);
        }

        // A character sequence is appended as its characters, as after +
        public static SM operator -(SM sm, System.Collections.Generic.IEnumerable<char> chars)
        {
            return sm.Sep(" ") + (chars ?? "");
        }

        public static implicit operator SM(string value)
        {
            return new SM().Add(value);
        }

        public static implicit operator string(SM sm)
        {
            return sm == null ? null : sm._sb.ToString();
        }

        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
