/*
 * Splits the text into pieces at control characters, keeps only the first space of each run of
 * spaces, and returns SM.New followed by the pieces joined through Sep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;

namespace DrateBex
{
    public static class MessageReduceExtension
    {
        public static string MessageReduce(this string message)
        {
            if (message == null) return null;

            var tmpList = new List<string>();
            var isPrevWhiteSpace = false;
            var sb = new StringBuilder(message.Length);
            foreach (var c in message)
            {
                // Characters below 32 are dropped and close the current piece; back-to-back ones
                // add no empty piece.
                if (c < 32)
                {
                    if (sb.Length > 0)
                    {
                        tmpList.Include(sb.ToString());
                        sb.Clear();
                        isPrevWhiteSpace = false;
                    }
                }
                else if (c == 32)
                {
                    // Keeps one space per run, so "a   b" becomes "a b".
                    if (!isPrevWhiteSpace)
                    {
                        sb.Append(' ');
                        isPrevWhiteSpace = true;
                    }
                }
                else
                {
                    sb.Append(c);
                    isPrevWhiteSpace = false;
                }
            }
            // Flushes the trailing piece, which no control character closed.
            if (sb.Length > 0) tmpList.Include(sb.ToString());

            return SM.New + tmpList.Sep(' ');
        }
    }
}
