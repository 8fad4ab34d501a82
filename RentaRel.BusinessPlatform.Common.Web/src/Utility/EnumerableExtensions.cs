using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
    /// <summary>
    /// Runs an action on each item of a sequence.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Calls <paramref name="a_action"/> for every item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> a_items, Action<T> a_action)
        {
            foreach (var item in a_items)
            {
                a_action(item);
            }
        }
    }
}
