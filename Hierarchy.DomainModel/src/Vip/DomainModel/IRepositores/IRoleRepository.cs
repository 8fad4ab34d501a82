/*
 * Declares role and group queries: a general filtered search, paged lists of roles active or
 * inactive in an application, profile or group, lookups by application or account, symbol lookups
 * and a child listing. Every paged list returns its count through a_allItemCount.
 */
using System.Collections.Generic;
using Vip.DomainModel.Role;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Defines what the IRoleRepository need to be able to do with regards to Role
    /// object.
    /// </summary>
    public interface IRoleRepository
    {
        /// <summary>
        /// Find Role(s) or Group(s) Parameter(s).
        /// </summary>
        /// <returns>IList<Role></returns>
        IList<Role.Role> Find(
            string a_name,
            string a_symbol,
            bool? a_activity,
            bool? a_isGroup,
            int[] a_filterByApps,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_allItemCount);

        /// <summary>
        /// Here and in the next three methods a_records comes after the sort values, unlike Find
        /// and the group methods, so positional arguments must follow each method's own order.
        /// </summary>
        IList<Role.Role> GetUnactivedInApplications(
            int a_appId,
            int? a_start,
            string a_strSortBy,
            bool? a_bAscending,
            int? a_records,
            out int a_allItemCount);

        IList<Role.Role> GetActivedInApplication(
            int a_appId,
            int? a_start,
            string a_strSortBy,
            bool? a_bAscending,
            int? a_records,
            out int a_allItemCount);

        IList<Role.Role> GetActivedInProfile(
            int a_profId,
            int? a_start,
            string a_strSortBy,
            bool? a_bAscending,
            int? a_records,
            out int a_allItemCount);

        /// <summary>
        /// Needs both the application id and the profile id, while GetActivedInProfile takes only
        /// the profile id.
        /// </summary>
        IList<Role.Role> GetUnactivedInProfile(
            int a_appId,
            int a_profId,
            int? a_start,
            string a_strSortBy,
            bool? a_bAscending,
            int? a_records,
            out int a_allItemCount);


        IList<Role.Role> GetActivedInGroup(
            int a_roleId,
             int? a_start,
             int? a_records,
             string a_strSortBy,
             bool? a_bAscending,
            out int a_allItemCount);

        IList<Role.Role> GetUnactivedInGroup(
            int a_roleId,
            int[] a_filterByApps,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_allItemCount);

        /// <summary>
        /// Overloads the paged int-id GetActivedInApplication with an unpaged lookup by application
        /// name.
        /// </summary>
        IList<Role.Role> GetActivedInApplication(string a_applicationName);

        IList<Role.Role> Get4AccountInApp(string a_accountName, int a_appID);

        IList<Role.Role> Get4AccountInAppPrimary(string a_accountName, int a_appID);

        Role.Role FindBySymbol(string a_symbol);
        /// <summary>
        /// Count counterpart of FindBySymbol, returning an int instead of a Role.
        /// </summary>
        int CountRoleFindBySymbol(string a_symbol);

        IList<Role.Role> GetAllChildren(int a_roleID);
    }
}
