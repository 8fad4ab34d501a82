/*
 * Position lookups over any IEnumerable that enumerate only up to the first match and return its
 * zero-based index, or -1 when nothing matches.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.Mvc.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Uses the default equality comparer, so searching a, b, b for b gives 1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T value)
        {
            var counter = 0;
            var comparer = EqualityComparer<T>.Default;
            foreach (var item in source)
            {
                if (comparer.Equals(item, value))
                {
                    return counter;
                }

                counter++;
            }

            return -1;
        }

        /// <summary>
        /// The comparison receives each item and the value, which may be of a different type.
        /// </summary>
        public static int IndexOf<T1, T2>(this IEnumerable<T1> source, T2 value, System.Func<T1, T2, bool> compareFunction)
        {
            var counter = 0;
            foreach (var item in source)
            {
                if (compareFunction(item, value))
                {
                    return counter;
                }

                counter++;
            }

            return -1;
        }
    }
}
