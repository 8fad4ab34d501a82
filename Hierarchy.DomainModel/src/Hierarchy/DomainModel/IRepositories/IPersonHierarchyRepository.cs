/*
 * Extends the hierarchy contract with a finder that also filters by a unique Guid.
 */
using System;
using System.Collections.Generic;

namespace Hierarchy.DomainModel.IRepositories
{
    /// <summary>
    /// IPersonHierarchyRepository
    /// </summary>
    public interface IPersonHierarchyRepository : IHierarchyRepository
    {
        IList<T> FindByParameters<T>(
            string a_name,
            bool? a_published,
            bool? a_activated,
            Guid? a_uniqueId,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_totalCount);

        /// <summary>
        /// Same signature as the inherited filterless FindByParameters, so one public implementing
        /// method serves both.
        /// </summary>
        IList<T> FindByParameters<T>(out int a_totalCount);
    }
}
