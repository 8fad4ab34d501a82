using System;
using System.Collections.Generic;
using Vip.DomainModel.Role;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Defines what the IProfileRepository need to be able to do with regards to Profile
    /// object.
    /// </summary>
    public interface IProfileRepository
    {
        /// <summary>
        /// Find Profiles by Parameter(s).
        /// </summary>
        /// <returns>IList<Profile></returns>		
        IList<Profile> Find(
            int? a_appId,
            int? a_roleId,
            int? a_accountId,
            string a_name,
            ProfileType? a_profileType,
            DateTime? a_dateFrom,
            DateTime? a_dateTo,
            int[] a_filterByApps,
            int? a_constraintAccountId,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_totalCount);

        /// <summary>
        /// This lookup has paging arguments but no out total count.
        /// </summary>
        IList<Profile> FindByRoleName(
            string a_roleName,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending);

        /// <summary>
        /// Count profiles by role
        /// </summary>
        int CountByRole(int a_roleId);

        /// <summary>
        /// a_timeWhenActive is nullable, so callers can search without a point in time.
        /// </summary>
        IList<Profile> Find(string a_accName, int? a_appId, DateTime? a_timeWhenActive);

        /// <summary>
        /// Find Profiles by Parameter(s).
        /// </summary>
        /// <returns>IList<Profile></returns>		
        IList<Profile> FindByParameters(
            string a_name,
            int a_account,
            string a_applicationName,
            DateTime? a_activeFrom,
            DateTime? a_activeTo,
            int[] a_filterByApps,
            int? a_constraintAccountId,
            int? a_start,
            int? a_records,
            string a_strOrderBy,
            bool? a_bAscending,
            out int a_totalCount);

        /// <summary>
        /// a_application is a required int id, while the account is given by login.
        /// </summary>
        Profile GetPrimaryAccountProfile(string a_accountLogin, int a_application);
    }
}
