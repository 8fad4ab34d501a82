/*
 * Declares a generic hierarchy finder for this namespace, separate from
 * Hierarchy.DomainModel.IHierarchyRepository and without its published filter.
 */
using System.Collections.Generic;

namespace HierarchyToApplicationIntegration.DomainModel.IRepositories
{
    public interface IHierarchyRepository
    {
        IList<T> FindByParameters<T>(
            string a_name,
            bool? a_activated,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_totalCount);
    }
}
