using System;
using System.Collections;
using System.Collections.Generic;

namespace Common
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Creates new collection using same objects as provided, but separators are added between objects.
        /// </summary>
        public static IEnumerable Sep(this IEnumerable objects, Object separator)
        {
            // A separator is emitted before every item except the first, so an empty or
            // single-item source gets no separator.
            Boolean first = true;
            foreach (Object o in objects)
            {
                if (first)
                    first = false;
                else
                    yield return separator;
                yield return o;
            }
        }
    }
}
