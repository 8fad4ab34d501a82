/*
 * Declares the Vip unit search, which takes the same filters as the Hierarchy.DomainModel unit
 * finder plus an account id and an array of application ids.
 */
using System;
using System.Collections.Generic;
using Vip.DomainModel.ProfileToUnit;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Defines what the IUnitRepository need to be able to do with regards to Unit
    /// object.
    /// </summary>
    public interface IUnitRepository
    {
        /// <summary>
        /// The two extra values sit between a_isInHierarchy and a_start, so positional calls
        /// written for the other unit finder do not carry over.
        /// </summary>
        IList<Unit> FindByParameters(
              int? a_excludedId,
              string a_name,
              string a_primaryId,
              string a_secondaryId,
               Guid? a_uniqueId,
              string a_city,
              string a_street,
                Guid? a_type,
                bool? a_active,
                bool? a_publish,
                int? a_notHierarchyId,
                bool? a_isInHierarchy,
              int? a_accountId,
              int[] a_filterByApps,
                int? a_start,
                int? a_records,
                string a_strSortBy,
                bool? a_bAscending,
                out int a_totalCount);
    }
}
