/*
 * Declares a paged, sorted application search by name and activation, taking an array of
 * application ids to filter by and returning a total.
 */
using System.Collections.Generic;

namespace HierarchyToApplicationIntegration.DomainModel.IRepositories
{
    public interface IApplicationRepository
    {
        IList<Application> FindByParameters(
            string a_name,
            bool? a_activated,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            int[] a_filterByApps,
            out int a_totalCount);
    }
}
