using System.Collections.Generic;
using Vip.DomainModel.Application;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Defines what the IApplicationRepository need to be able to do with regards to Application
    /// object.
    /// </summary>
    public interface IApplicationRepository
    {
        // Find applications for admin application
        IEnumerable<Application.Application> FindByParameters(
            string a_name,
            bool? a_active,
            bool? a_publish,
            int a_start,
            int a_records,
            string a_strOrderBy,
            bool? a_bAscending,
            out int a_totalCount);

        // Search exact application by name
        Application.Application FindByName(string a_name);

        // Find applications for user
        IList<Application.Application> FindApplications(
            int? a_appId,
            int? a_userId,
            string a_userName,
            int[] appsNotInActive,
            int[] a_filterByApps,
            int? a_start,
            int? a_records,
            string a_strSortBy,
            bool? a_bAscending,
            out int a_total);

        // Finds applications filtered by name and  by user, filtering by application to which has access logged user
        IList<Application.Application> Find(
            string a_name,
            int? a_user,
            int[] a_filterByApps,
            int? a_start,
            int? a_records,
            string a_order,
            bool? a_orderBy,
            out int a_totalCount);

        /// <summary>
        /// Counts applications by name, for example to check uniqueness before saving.
        /// </summary>
        int Count(string a_name);

        int CountByRole(int a_roleId);
    }
}
