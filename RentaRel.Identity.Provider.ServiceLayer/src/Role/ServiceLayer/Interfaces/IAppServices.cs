/*
 * Declares application search with paging and sorting, a count by name, and conversion of
 * ApplicationDT items into a DataTable.
 */
using System.Collections.Generic;
using System.Data;

namespace Role.ServiceLayer.Interfaces
{
    public interface IAppServices
    {
        #region Find
        /// <summary>
        /// The int array restricts results to a set of application ids. The total comes back
        /// through the out parameter.
        /// </summary>
        IEnumerable<ApplicationDT> Find(string a_name, int? a_user, int[] a_filterByApps, int? a_start, int? a_records, string a_orderBy, bool? a_bAscending, out int a_totalCount);
        #endregion

        #region Count

        /// <summary>
        /// Count takes only a name, with no paging or application filter.
        /// </summary>
        int Count(string a_name);

        #endregion

        #region Helpers
        DataTable ConvertListToDataTable(IEnumerable<ApplicationDT> a_applications);
        #endregion
    }
}
