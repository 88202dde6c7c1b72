namespace StaticTablePlugin
{
    /// <summary>
    /// Helper class
    /// </summary>
    internal static class Helper
    {
        /// <summary>
        /// Calculate sum of all parts.
        /// Score value can be a simple integer string or a sunn of integers, splited by '_' character.
        /// </summary>
        /// <param name="scoreStr"> source score value string </param>
        /// <returns> Total value </returns>
        public static string GetTotalScore(string scoreStr)
        {
            // Null and empty input both give "0", as a string rather than a number.
            if (string.IsNullOrEmpty(scoreStr))
            {
                return "0";
            }

            // "3_4_x_5" gives 12. Parts that are empty or non-integer are skipped, and a part such
            // as "-2" subtracts.
            string[] parts = scoreStr.Split('_');
            int total = 0;
            foreach (string part in parts)
            {
                int i;
                if (int.TryParse(part, out i))
                {
                    total += i;
                }
            }

            return total.ToString();
        }
    }
}
