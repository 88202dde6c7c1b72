/*
 * Sorts a list in place by a key computed from each element.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The key function runs twice per comparison, so keys are recomputed rather than cached.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Sorting by key-comparer implementation.
        /// </summary>
        public static void SortBy<T, M>(this List<T> list, Func<T, M> func) where M : IComparable<M> =>
            list.Sort((x, y) => func(x).CompareTo(func(y)));
    }
}
