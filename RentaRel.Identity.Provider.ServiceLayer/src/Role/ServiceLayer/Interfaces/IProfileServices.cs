/*
 * Declares the profile service for roles. It adds and removes roles on a profile and reads,
 * creates, updates and removes profiles. It searches with filters and paging, checks date ranges
 * and whether an account already holds another primary profile for an application in a period, and
 * converts profiles into a DataTable. The WCF region repeats most of these operations with a _WCF
 * suffix and identical parameters. It also adds lookups by role id, role name, account name with a
 * point in time, and primary profile by login.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Vip.DomainModel.Role;

namespace Role.ServiceLayer.Interfaces
{
    public interface IProfileServices
    {
        #region Modify

        /// <summary>
        /// AddRole and RemoveRole both take the profile id first and the role id second.
        /// </summary>
        void AddRole(int a_profileId, int a_roleId);

        #endregion

        #region Remove

        void RemoveRole(int a_profileId, int a_roleId);

        #endregion

        #region GetById

        ProfileDT GetById(int a_id);

        #endregion

        #region CreateNew

        /// <summary>
        /// The start date is a required DateTime, while the end date is nullable, so a profile can
        /// be created without an end. Application and account ids are fixed at creation; Update
        /// does not take them.
        /// </summary>
        ProfileDT CreateNew(string a_name, string a_desc, Vip.DomainModel.Role.ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo, int a_appId, int a_accId);
        #endregion

        #region Update

        void Update(int a_profileId, string a_name, string a_desc, Vip.DomainModel.Role.ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo);

        #endregion

        #region Remove

        void RemoveProfile(int a_id);

        #endregion

        #region Find
        /// <summary>
        /// Argument order differs from other searches: a_records comes after the two sort arguments
        /// here, not right after a_start. The total comes back through the out parameter.
        /// </summary>
        IEnumerable<ProfileDT> Find(int? a_appId, int? a_roleId, int? a_accountId, string a_name, ProfileType? a_profileType, DateTime? a_dateFrom, DateTime? a_dateTo, int[] a_filterByApps, int? a_constraintAccountId, int? a_start, string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount);

        #endregion

        #region ValidateDates

        /// <summary>
        /// Both dates are nullable, so either bound can be passed empty.
        /// </summary>
        bool ValidateDates(DateTime? a_dateFrom, DateTime? a_dateTo);

        #endregion

        #region GetDataTable

        DataTable GetDataTable(IEnumerable<ProfileDT> a_profiles);

        #endregion

		#region AccountHasOtherPrimaryProfileForAppInPeriod

		/// <summary>
		/// This takes the period bounds, both nullable, along with application, profile and account
		/// ids.
		/// </summary>
		bool AccountHasOtherPrimaryProfileForAppInPeriod(DateTime? a_dateTimeFrom, DateTime? a_dateTimeTo, int a_appId, int a_profileId, int a_accountID);
        #endregion

        #region WCF

        IEnumerable<ProfileDT> FindByRole_WCF(int a_roleId);
        IEnumerable<ProfileDT> FindByRoleName_WCF(string a_roleName);
        /// <summary>
        /// The point in time is nullable, so the lookup can be called without one.
        /// </summary>
        IEnumerable<ProfileDT> Find_WCF(string a_accountName, int a_appId, DateTime? a_timeWhenActive);
        ProfileDT FindPrimaryProfile_WCF(string a_accountLogin, int a_appId);
        void AddRole_WCF(int a_profileId, int a_roleId);
        void RemoveRole_WCF(int a_profileId, int a_roleId);
        void RemoveProfile_WCF(int a_profileId);
        bool ValidateDates_WCF(DateTime? a_dateFrom, DateTime? a_dateTo);
        bool AccountHasOtherPrimaryProfileForAppInPeriod_WCF(DateTime? a_dateTimeFrom, DateTime? a_dateTimeTo, int a_appId, int a_profileId, int a_accountID);
        ProfileDT GetById_WCF(int a_id);
        void Update_WCF(int a_profileId, string a_name, string a_desc, Vip.DomainModel.Role.ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo);
        /// <summary>
        /// Its parameters match CreateNew exactly, including the required start date and the
        /// nullable end date.
        /// </summary>
        ProfileDT CreateNew_WCF(string a_name, string a_desc, Vip.DomainModel.Role.ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo, int a_appId, int a_accId);

        #endregion
    }
}
