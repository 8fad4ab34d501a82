/*
 * Extension helpers that add to a list only when a condition holds, used to build option strings
 * while leaving out empty values.
 */
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    internal static class GenericListExtensions
    {
        public static void AddIf<TItem>(this List<TItem> list, bool condition, TItem item)
        {
            if (condition)
            {
                list.Add(item);
            }
        }

        public static void Add(this List<string> list, string format, string item)
        {
            // string.Format still runs when the item is null or empty; only the add is skipped.
            list.AddIf(!string.IsNullOrEmpty(item), string.Format(format, item));
        }
    }
}
