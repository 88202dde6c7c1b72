/*
 * Adds a dictionary entry and reports failure as false instead of throwing.
 */
using System.Collections.Generic;

namespace Common
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Safe add of (key, value) to dictionary.
        /// </summary>
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            // Any exception from Add, such as a duplicate or null key, is swallowed; an existing
            // entry stays unchanged.
            try
            {
                dic.Add(key, value);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
