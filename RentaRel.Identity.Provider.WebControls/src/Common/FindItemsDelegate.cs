/*
 * Paged, sorted lookup that returns one page as a DataTable and the total item count through the
 * out parameter.
 */
using System.Data;

namespace RentaRel.Identity.Provider.WebControls.Common
{
    public delegate DataTable FindItemsDelegate(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount);
}
