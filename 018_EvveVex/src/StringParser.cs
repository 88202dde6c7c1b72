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
    }
}
