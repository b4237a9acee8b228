using System;
using System.Collections.Generic;

namespace ZALNERO.Common.CommonTools.CollectionTools
{
    /// <summary>
    /// Extension methods over any sequence: the position of a match, and an action on each item.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Returns the zero-based position of the first item that matches, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static int IndexOf<T>(this IEnumerable<T> source, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            return source.IndexOf(item => comparer.Equals(item, value));
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
