using System;

namespace Common
{
    /// <summary>
    /// Scans a string from left to right; each Scan method consumes what it matches and
    /// returns false, leaving the position as it was, where the text does not match.
    /// </summary>
    public class StringParser
    {
        protected readonly string Text;
        protected int Pos;

        // Sign of the last ScanSign: true for '-'
        public bool Sign;

        // 10 to the power of the digit count of the last ScanInt
        public long Power = 1;

        public StringParser(string text)
        {
            Text = text ?? "";
        }

        // Skips spaces; false when nothing remains
        public bool SkipSp()
        {
            while (Pos < Text.Length && char.IsWhiteSpace(Text[Pos]))
                Pos++;
            return Pos < Text.Length;
        }

        // Optional '+' or '-'
        public bool ScanSign()
        {
            Sign = false;
            if (ScanChar('-'))
                Sign = true;
            else
                ScanChar('+');
            return true;
        }

        public bool ScanInt(out int value)
        {
            value = 0;
            Power = 1;
            int start = Pos;
            while (Pos < Text.Length && Text[Pos] >= '0' && Text[Pos] <= '9')
            {
                value = value * 10 + (Text[Pos++] - '0');
                Power *= 10;
            }
            return Pos > start;
        }

        public bool ScanChar(char c)
        {
            if (Pos >= Text.Length || Text[Pos] != c)
                return false;
            Pos++;
            return true;
        }

        public int Index
        {
            get { return Pos; }
        }

        public int Count
        {
            get { return Text.Length; }
        }

        // Characters left after the position
        public int Remains
        {
            get { return Text.Length - Pos; }
        }

        // The text from the position on; the position does not move
        public string Tail
        {
            get { return Text.Substring(Pos); }
        }

        // The character at the position, '\0' at the end
        public char Current
        {
            get { return Pos < Text.Length ? Text[Pos] : '\0'; }
        }

        public void Next()
        {
            if (Pos < Text.Length)
                Pos++;
        }

        public void SetIndex(int index)
        {
            Pos = Math.Max(0, Math.Min(index, Text.Length));
        }

        public bool ScanString(string value)
        {
            return ScanString(value, StringComparison.Ordinal);
        }

        public bool ScanStringNoCase(string value)
        {
            return ScanString(value, StringComparison.OrdinalIgnoreCase);
        }

        bool ScanString(string value, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(value))
                return true;
            if (Remains < value.Length || string.Compare(Text, Pos, value, 0, value.Length, comparison) != 0)
                return false;
            Pos += value.Length;
            return true;
        }

        // A whole word after spaces, so "Start" does not match the start of "StartRecord"
        public bool ScanWordNoCase(string word)
        {
            int start = Pos;
            SkipSp();
            if (ScanStringNoCase(word) && !IsWordChar(Current))
                return true;
            Pos = start;
            return false;
        }

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        // Text up to the next space; null when nothing is left
        public string GetWord()
        {
            if (!SkipSp())
                return null;
            int start = Pos;
            while (Pos < Text.Length && !char.IsWhiteSpace(Text[Pos]))
                Pos++;
            return Text.Substring(start, Pos - start);
        }

        public string GetWordLower()
        {
            string word = GetWord();
            return word == null ? null : word.ToLowerInvariant();
        }

        // A signed integer; the default value when no number follows
        public int GetInt(int def = 0)
        {
            int start = Pos;
            int value;
            if (SkipSp() && ScanSign() && ScanInt(out value))
                return Sign ? -value : value;
            Pos = start;
            return def;
        }

        // 0 or 1, or false and true in any case
        public bool GetBOOL()
        {
            string word = GetWord();
            if (word == null)
                return false;
            bool value;
            if (bool.TryParse(word, out value))
                return value;
            int number;
            return int.TryParse(word, out number) && number != 0;
        }

        // A text in double quotes, or the next word where no quote opens
        public string GetQuoted()
        {
            if (!SkipSp())
                return null;
            if (!ScanChar('"'))
                return GetWord();
            int end = Text.IndexOf('"', Pos);
            if (end < 0)
                end = Text.Length;
            string value = Text.Substring(Pos, end - Pos);
            Pos = Math.Min(end + 1, Text.Length);
            return value;
        }

        // The text inside {...}; null when no brace opens
        public string GetBraced()
        {
            int start = Pos;
            if (!SkipSp() || !ScanChar('{'))
            {
                Pos = start;
                return null;
            }
            string value = null;
            if (!SplitChar('}', ref value))
                value = GetTail();
            return value;
        }

        // The text up to the separator, which is passed; the rest of the text where none follows
        public string GetSplitted(char separator)
        {
            string value = null;
            if (!SplitChar(separator, ref value))
                value = GetTail();
            return value;
        }

        // The rest of the text, without spaces at its ends
        public string GetTail()
        {
            string value = Tail.Trim();
            Pos = Text.Length;
            return value;
        }

        // Text up to the separator, which is passed; false and no move where none follows
        public bool SplitChar(char separator, ref string value)
        {
            int end = Text.IndexOf(separator, Pos);
            if (end < 0)
                return false;
            value = Text.Substring(Pos, end - Pos);
            Pos = end + 1;
            return true;
        }

        public bool SplitWord(ref string value)
        {
            string word = GetWord();
            if (word == null)
                return false;
            value = word;
            return true;
        }

        public bool SplitWordLower(ref string value)
        {
            if (!SplitWord(ref value))
                return false;
            value = value.ToLowerInvariant();
            return true;
        }

        public bool SplitQuoted(ref string value)
        {
            string quoted = GetQuoted();
            if (quoted == null)
                return false;
            value = quoted;
            return true;
        }
    }
}
