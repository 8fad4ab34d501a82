/*
 * Extends the hierarchy contract for unit hierarchies with a Guid-filtered finder and a unit
 * lookup over marked hierarchies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Hierarchy.DomainModel.IRepositories
{
    /// <summary>
    /// IUnitHierarchyRepository
    /// </summary>
    public interface IUnitHierarchyRepository : IHierarchyRepository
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

        IList<T> FindByParameters<T>(out int a_totalCount);

        /// <summary>
        /// a_arrHierarchies is an untyped ArrayList, so its element type is not checked at compile
        /// time.
        /// </summary>
        IList<T> GetUnitsForMarkHierarchies<T> (int a_hierarchyId, ArrayList a_arrHierarchies);
    }
}
