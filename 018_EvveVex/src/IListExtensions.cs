/*
 * Adds index-based helpers to IList<T> and IEnumerable<T>: first and last access, removal that
 * returns the removed item, linear and binary searches, insertion sort, and inserts that keep a
 * sorted list sorted. The binary searches expect the list to be already ordered by the same
 * comparison they receive, and they report an insertion index even when nothing matches.
 * IncludeSorted and AddOrSetSorted rely on that index from BinarySearchLast, and the IComparable
 * overloads forward to the Comparison versions through CompareTo. The methods either read the
 * caller's list or change it in place.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

// extensions to IList<T> and IEnumerables<T>

namespace Common
{
    public static class IListExtensions
    {
        /// <summary>
        /// No emptiness check is made, so on an empty list the list's own indexer decides the
        /// failure, unlike LFirstOrDefault.
        /// </summary>
        public static T LFirst<T>(this IList<T> list)
        {
            return list[0];
        }

        /// <summary>
        /// An empty list gives default(T), such as null or 0, so an empty list and a stored default
        /// value look the same to the caller.
        /// </summary>
        public static T LFirstOrDefault<T>(this IList<T> list)
        {
            return list.Count > 0 ? list[0] : default(T);
        }

        public static T LLast<T>(this IList<T> list)
        {
            return list[list.Count - 1];
        }

        public static T LLastOrDefault<T>(this IList<T> list)
        {
            return list.Count > 0 ? list[list.Count - 1] : default(T);
        }

        /// <summary>
        /// The item is read before RemoveAt, which shifts every later item down one place, so index
        /// must be in range.
        /// </summary>
        public static T TakeOut<T>(this IList<T> list, int index)
        {
            T ret = list[index];
            list.RemoveAt(index);
            return ret;
        }

        /// <summary>
        /// On a List&lt;T&gt;, removing from the end shifts no other items, whereas TakeOutFirst
        /// and AddFirst move the whole list.
        /// </summary>
        public static T TakeOutLast<T>(this IList<T> list)
        {
            return list.TakeOut(list.Count - 1);
        }

        public static T TakeOutFirst<T>(this IList<T> list)
        {
            return list.TakeOut(0);
        }

        public static void AddFirst<T>(this IList<T> list, T item)
        {
            list.Insert(0, item);
        }

        // Ordered search and insertion
        public static bool SearchFirst<T>(this IList<T> list, T item, Comparison<T> comparison, out int index)
        {
            // This is a linear scan from the front, so the list need not be sorted; index is -1
            // when no element compares equal.
            for (int i = 0; i < list.Count; i++)
                if (comparison.Invoke(list[i], item) == 0)
                {
                    index = i;
                    return true;
                }
            index = -1;
            return false;
        }

        /// <summary>
        /// It is the same scan as SearchFirst, but it matches with a predicate against a key of
        /// another type M.
        /// </summary>
        public static bool SearchFirstKey<T, M>(this IList<T> list, M item, Func<T, M, bool> func, out int index)
        {
            for (int i = 0; i < list.Count; i++)
                if (func.Invoke(list[i], item))
                {
                    index = i;
                    return true;
                }
            index = -1;
            return false;
        }

        public static bool SearchLast<T>(this IList<T> list, T item, Comparison<T> comparison, out int index)
        {
            for (int i = list.Count - 1; i >= 0; i--)
                if (comparison.Invoke(list[i], item) == 0)
                {
                    // Scanning from the back, the reported index is one past the last match, the
                    // spot where an equal item would follow it.
                    index = i + 1;
                    return true;
                }
            index = -1;
            return false;
        }

        public static bool SearchLastKey<T, M>(this IList<T> list, M item, Func<T, M, bool> func, out int index)
        {
            for (int i = list.Count - 1; i >= 0; i--)
                if (func.Invoke(list[i], item))
                {
                    index = i + 1;
                    return true;
                }
            index = -1;
            return false;
        }

        // Binary search, returns position whether found or not
        public static bool BinarySearchFirst<T>(this IList<T> list, T item, Comparison<T> comparison, out int index)
        {
            // This is a lower-bound search over a list sorted by comparison: the range [i, n)
            // shrinks until i is the first position whose item is not less than item. For
            // [1,3,3,5] and 3 the steps are m=2 (n=2), m=1 (n=1), m=0 (i=1), giving index 1. For 4
            // they give index 3, the insertion point before 5.
            int i = 0;
            int n = list.Count;
            while (i < n)
            {
                int m = (i + n) / 2;
                if (comparison.Invoke(item, list[m]) > 0)
                    i = m + 1;
                else
                    n = m;
            }
            index = i;
            // The loop only locates a position, so equality is tested once here; i equal to Count
            // means item is greater than every element.
            return i < list.Count && comparison.Invoke(item, list[i]) == 0;
        }

        public static bool BinarySearchFirst<T>(this IList<T> list, T item, out int index) where T : IComparable<T>
        {
            return list.BinarySearchFirst(item, (x, y) => x.CompareTo(y), out index);
        }

        /// <summary>
        /// The argument order differs from BinarySearchFirst: func receives (element, key) and
        /// returns a negative value when the element sorts before the key.
        /// </summary>
        public static bool BinarySearchFirstKey<T, M>(this IList<T> list, M item, Func<T, M, int> func, out int index)
        {
            int i = 0;
            int n = list.Count;
            while (i < n)
            {
                int m = (i + n) / 2;
                // Advancing past smaller elements only puts the index on the first equal one.
                if (func.Invoke(list[m], item) < 0)
                    i = m + 1;
                else
                    n = m;
            }
            index = i;
            return i < list.Count && func.Invoke(list[i], item) == 0;
        }

        public static bool BinarySearchLast<T>(this IList<T> list, T item, Comparison<T> comparison, out int index)
        {
            // This is an upper-bound search: equal items are also stepped over, so index ends one
            // past the last equal item. For [1,3,3,5] and 3, m=2 gives i=3 and m=3 gives n=3, so
            // index is 3 and list[2] confirms the match.
            int i = 0;
            int n = list.Count;
            while (i < n)
            {
                int m = (i + n) / 2;
                if (comparison.Invoke(item, list[m]) >= 0)
                    i = m + 1;
                else
                    n = m;
            }
            index = i;
            // The item just before index is checked because index points past the equal run; the
            // result is false on an empty list or when item is smaller than every element.
            return i > 0 && comparison.Invoke(item, list[i - 1]) == 0;
        }

        public static bool BinarySearchLast<T>(this IList<T> list, T item, out int index) where T : IComparable<T>
        {
            return list.BinarySearchLast(item, (x, y) => x.CompareTo(y), out index);
        }

        public static bool BinarySearchLastKey<T, M>(this IList<T> list, M item, Func<T, M, int> func, out int index)
        {
            int i = 0;
            int n = list.Count;
            while (i < n)
            {
                int m = (i + n) / 2;
                // Using <= 0 steps past elements equal to the key as well, which mirrors
                // BinarySearchLast.
                if (func.Invoke(list[m], item) <= 0)
                    i = m + 1;
                else
                    n = m;
            }
            index = i;
            return i > 0 && func.Invoke(list[i - 1], item) == 0;
        }

        // Insertion sort with Comparison<> function
        public static void InsertionSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            // The sort works in place and is quadratic in the worst case; the strict > 0 stops at
            // equal items, so equal items keep their relative order.
            int count = list.Count;
            for (int i = 1; i < count; i++)
            {
                T obj = list[i];
                int j = i - 1;
                for ( ; j >= 0 && comparison.Invoke(list[j], obj) > 0; j--)
                    list[j + 1] = list[j];
                list[j + 1] = obj;
            }
        }

        // Instead of a custom compare function, pass a mapping function that obtains IComparable<> members of the object.
        public static void InsertionSortBy<T, M>(this List<T> list, Func<T, M> func) where M : IComparable<M>
        {
            // func is called on both items at every comparison, so keys are recomputed each time
            // rather than cached.
            list.InsertionSort((x, y) => func.Invoke(x).CompareTo(func.Invoke(y)));
        }

        public static bool Include<T>(this IList<T> list, T value)
        {
            // Membership uses Contains, and so the list's equality test, with a full scan; the
            // result tells whether the value was added.
            if (list.Contains(value))
                return false;
            list.Add(value);
            return true;
        }

        // Include preserving an existing sorted collection, return position whether found or not.
        public static int IncludeSorted<T>(this IList<T> list, T value) where T : IComparable<T>
        {
            int idx;
            // BinarySearchLast gives the insertion point after any equal run, so a new value lands
            // behind its equals. When an equal value exists nothing is inserted, and the returned
            // idx is one past that existing item, not its own position.
            if (!list.BinarySearchLast(value, out idx))
                list.Insert(idx, value);
            return idx;
        }

        // Add or set value, return position whether found or not.
        public static int AddOrSetSorted<T>(this IList<T> list, T value) where T : IComparable<T>
        {
            // When the value is found, idx is stepped back to the last equal item, which is
            // overwritten, so the return is that item's position. For [1,3,5] and 3 the search
            // gives 2, --idx makes 1 and list[1] is replaced. For 4 the value is inserted at 2 and
            // 2 is returned.
            int idx;
            if (!list.BinarySearchLast(value, out idx))
                list.Insert(idx, value);
            else
                list[--idx] = value;
            return idx;
        }

        public static int FindIndex<T>(this IEnumerable<T> list, Func<T, bool> func)
        {
            // The position counts items from 0 in enumeration order; -1 comes back only after
            // every item fails func.
            int n = 0;
            foreach (var it in list)
            {
                if (func.Invoke(it))
                    return n;
                n++;
            }
            return -1;
        }

        /// <summary>
        /// This is the non-generic twin for a plain IEnumerable, and it passes each item as object.
        /// </summary>
        public static int FindIndex(this IEnumerable list, Func<object, bool> func)
        {
            int n = 0;
            foreach (var it in list)
            {
                if (func.Invoke(it))
                    return n;
                n++;
            }
            return -1;
        }

        /// <summary>
        /// Items are added one by one at the end; on a variable typed List&lt;T&gt;, the list's own
        /// AddRange method is chosen over this extension.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> range)
        {
            foreach (var it in range)
                list.Add(it);
        }

        public static IEnumerable<T> Reversed<T>(this IList<T> list)
        {
            // Execution is deferred: nothing is read until enumeration starts, and items are then
            // read by index at that time.
            for (int i = list.Count - 1; i >= 0; i--)
                yield return list[i];
        }

        public static void SetCount<T>(this IList<T> list, int count) where T : new()
        {
            // The list is trimmed from the end and then padded with newly constructed T items, so
            // the items before count are kept as they are.
            while (list.Count > count)
                list.RemoveAt(list.Count - 1);
            while (list.Count < count)
                list.Add(new T());
        }

        public static void Move<T>(this IList<T> list, int oldindex, int newindex)
        {
            if (oldindex == newindex)
                return;  // Do nothing if already there
            // newindex is an index in the list after the removal: in [a,b,c,d], Move(0,2) removes
            // a, leaving [b,c,d], and then inserts it to give [b,c,a,d].
            var save = list[oldindex];
            list.RemoveAt(oldindex);
            list.Insert(newindex, save);
        }
    }
}
