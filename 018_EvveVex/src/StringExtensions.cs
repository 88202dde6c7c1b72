using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Linq;

// Extensions for string

namespace Common
{
    /// <summary>
    /// Most helpers here treat null like an empty string instead of throwing.
    /// </summary>
    public static class StringExtensions
        {
        // String extensions
        public static bool IsEmpty(this string str)
        {
            return str == null || str.Length == 0;
        }

        public static string NotNull(this string str)
        {
            return str ?? "";
        }

        public static string NullEmpty(this string str)
        {
            // Empty becomes null; non-empty and null pass through unchanged.
            return str != null && str.Length == 0 ? null : str;
        }

        // String length if not null, or zero
        public static int SafeLength(this string str)
        {
            return str == null ? 0 : str.Length;
        }

        // Check first character against character  
        public static bool FirstCharIs(this string str, char ch)
        {
            return str != null && str.Length >= 1 && str[0] == ch;
        }

        // Ordinal compare
        public static int OCompare(this string str, string other)
        {
            return string.CompareOrdinal(str, other);
        }

        // Ordinal compare ignoring case
        public static int OCompareNoCase(this string str, string other)
        {
            return string.Compare(str, other, StringComparison.OrdinalIgnoreCase);
        }

        // Ordinal equals ignoring case, null string is equal to other empty string
        public static bool EqualsNoCase(this string str, string other)
        {
            int len = str.SafeLength();
            // Comparing lengths first lets null and "" count as equal without calling Equals on
            // null.
            return len == other.SafeLength() && (len == 0 || str.Equals(other, StringComparison.OrdinalIgnoreCase));
        }

        // Add char at end unless already there
        public static string With(this string value, char last)
        {
            if (value != null && value.Length > 0 && value[value.Length - 1] == last)
                return value;
            // A null value gives just the character, since null concatenates as empty.
            return value + last;
        }

        // Remove char at end if it is there, otherwise return same
        public static string Without(this string value, char last)
        {
            if (value != null && value.Length > 0 && value[value.Length - 1] == last)
                return value.Substring(0, value.Length - 1);
            return value;
        }

        // Split out first part c, e.g. 
        // "Left:Right" -> "Left"
        // "Left" -> "Left"
        public static string FirstSplit(this string str, char c)
        {
            if (str.IsEmpty())
                return "";
            int i = str.IndexOf(c);
            return i < 0 ? str : str.Substring(0, i);
        }

        // Split out last part c, e.g. 
        // "Left:Right" -> "Right"
        // "Left" -> "Left"
        public static string LastSplit(this string str, char c)
        {
            if (str.IsEmpty())
                return "";
            int i = str.LastIndexOf(c);
            return i < 0 ? str : str.Substring(i + 1);
        }

        // Split out first and last part c, e.g always 
        // "Left:Right" -> { "Left", "Right" }
        // "Left" -> { "Left", null }
        public static string[] PairSplit(this string str, char c)
        {
            // Both slots stay null for empty input, and the second stays null when nothing follows
            // the separator.
            string[] ret = new string[2];
            if (str.IsEmpty())
                return ret;
            int i = str.IndexOf(c);
            if (i < 0)
                ret[0] = str;
            else
            {
                ret[0] = str.Substring(0, i);
                if (i + 1 < str.Length)
                    ret[1] = str.Substring(i + 1);
            }
            return ret;
        }

        // "Left=Right" -> Left, Right
        // "Left=" -> Left, null
        // "=Right" -> "", Right
        // "Left" -> false, null, null
        public static bool NameValueSplit(this string str, out string name, out string value)
        {
            name = null;
            value = null;
            if (str.IsEmpty())
                return false;
            var i = str.IndexOf('=');
            if (i < 0)
                return false;
            // Both parts are trimmed, so " a = b " gives "a" and "b".
            name = str.Substring(0, i).Trim();
            if (i + 1 < str.Length)
                value = str.Substring(i + 1).Trim();
            return true;
        }

        public static string JoinStrings(this IEnumerable<string> strings, string sep)
        {
            SM sm = "";
            // Sep is called before each Add, which seems to place the separator only between
            // items.
            foreach (string str in strings)
                sm.Sep(sep).Add(str);
            return sm;
        }

        public static string JoinLines(this IEnumerable<string> strings)
        {
            return JoinStrings(strings, Environment.NewLine);
        }

        public static string[] SplitLines(this string str)
        {
            // "\r\n" is listed first so it splits as one break instead of leaving a stray '\r'.
            return str == null ? new string[0] : str.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        public static string CommaJoin(this IEnumerable<string> strings)
        {
            return JoinStrings(strings, ", ");
        }

        public static string[] CommaSplit(this string str)
        {
            if (str == null)
                return new string[0];

            var ret = str.Split(',');
            // Empty entries are kept, so "a,,b" gives three items, the middle one "".
            for (int i = ret.Length - 1; i >= 0; i--)
                ret[i] = ret[i].Trim();
            return ret;
        }

        // Linebreak support
        //
        // Convert "A\nB\nC" string with line breaks to inline line break text "A<LineBreak />B<LineBreak />C".
        public static List<Inline> Inlines(this string str)
        {
            var ret = new List<Inline>();
            foreach (string line in str.SplitLines())
            {
                // A LineBreak goes only between runs, so "A\nB" gives Run, LineBreak, Run.
                if (ret.Count > 0)
                    ret.Add(new LineBreak());
                ret.Add(new Run(line));
            }
            return ret;
        }

        // Convert "ABC<Bold>RST</Bold>XYZ" to string and ignore markup
        public static string AsString(this InlineCollection inlines)
        {
            SM sm = "";
            AppendTo(inlines, sm);
            return sm;
        }

        public static void AppendTo(this InlineCollection inlines, SM sm)
        {
            foreach (var inline in inlines)
            {
                // Nested spans are walked recursively, and inline types other than Run, Span and
                // LineBreak add nothing.
                if (inline is LineBreak)
                    sm.AddLine();
                else if (!inline.DoIf<Run>(t => sm.Add(t.Text)))
                    inline.DoIf<Span>(t => AppendTo(t.Inlines, sm));
            }
        }

        // Quoted - double quote symbol at start and end of a specified string
        public static string Quoted(this string value)
        {
            return SM.New.AddQuoted(value);
        }

        // Braced - augment a specified string with curly braces - {...}, round brackets - (...), square brackets -  [...]
        public static string Braced(this string value)
        {
            return "{" + value + "}";
        }

        public static string Bracketed(this string value)
        {
            return "(" + value + ")";
        }

        public static string SquareBracketed(this string value)
        {
            return "[" + value + "]";
        }

        // Text splits
        public static string[] FindTextSplit(this string value, string text, StringComparison comparison)
        {
            if (value.IsEmpty())
                return new[] { "" };

            if (text.IsEmpty())
                return new[] { value };

            var ret = new List<string>();
            // The result alternates non-matching and matching pieces and starts with a non-match,
            // e.g. "abXcd" split on "X" gives "ab", "X", "cd".
            for (int i = 0; i < value.Length; )
            {
                int r = value.IndexOf(text, i, comparison);
                if (r < 0)
                {
                    ret.Add(value.Substring(i));
                    break;
                }
                ret.Add(value.Substring(i, r - i));
                i = r + text.Length;
                // The match is taken from value itself, so the ignore-case variant keeps the
                // original casing of the text.
                ret.Add(value.Substring(r, text.Length));
                i = r + text.Length;
            }
            return ret.ToArray();
        }

        public static string[] FindTextSplit(this string value, string text)
        {
            return FindTextSplit(value, text, StringComparison.Ordinal);
        }

        public static string[] FindTextSplitIgnoreCase(this string value, string text)
        {
            return FindTextSplit(value, text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
