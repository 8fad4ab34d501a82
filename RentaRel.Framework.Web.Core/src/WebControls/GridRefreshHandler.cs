/*
 * Data-fetch callback: it takes paging, sorting and filter inputs and returns the total count and
 * rows through out parameters.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate void GridRefreshHandler<T>(out int a_AllItemCount, out T a_DataSource, int a_PageSize, int a_RowPosition, string a_SortBy, string a_SortOrder, IDictionary<string, string> a_Filter);
}
