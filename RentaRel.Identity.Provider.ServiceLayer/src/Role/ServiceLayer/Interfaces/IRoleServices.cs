/*
 * Declares the role service contract: activating and deactivating roles globally or per
 * application, creating, fetching, renaming, removing and validating roles, managing group
 * membership, and paged listings by profile, group and application. The seven paged listings take
 * start, record count, sort column and direction, and return a count through an out parameter that
 * every implementation must assign. Members ending in _WCF repeat several operations, some with
 * narrower signatures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using NHibernate;
using System.ServiceModel;
using ServiceExceptionHandler;
using Role.ServiceLayer;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Base;
using Role;

namespace Role.ServiceLayer.Interfaces
{
    public interface IRoleServices
    {
        void ActivateInApplication(Int32 a_roleId, Int32 a_appId);
        void DeactivateInApplication(Int32 a_roleId, Int32 a_appId);
        RoleDT CreateNew(String a_name, String a_symbol, String a_description, Char a_type);
        /// <summary>
        /// Filters are nullable values or an array, and start and records come right after them,
        /// unlike the profile listings, where the sort arguments sit between start and records.
        /// </summary>
        IEnumerable<RoleDT> Find(String a_name, String a_symbol, Boolean? a_activity, Boolean? a_isGroup, Int32[] a_filterByApps, Int32? a_start, Int32? a_records, String a_strSortBy, Boolean? a_bAscending, out Int32 a_allItemCount);
        RoleDT GetById(Int32 a_roleId);
        void Remove(Int32 a_roleId);
        void Rename(Int32 a_roleId, String a_name, String a_symbol, String a_desc);
        Boolean IsValid(String a_symbol, Int32? a_id, String a_name);
        void AddToGroup(Collection<Int32> a_roleIds, Int32 a_groupId);
        /// <summary>
        /// Takes domain model Role objects rather than ids, so callers need both roles loaded
        /// before asking.
        /// </summary>
        Boolean CheckIfAddingIsAllowed(Vip.DomainModel.Role.Role a_roleToAdd, Vip.DomainModel.Role.Role a_groupToAddTo);
        /// <summary>
        /// Takes the group id first, the reverse of AddToGroup's argument order.
        /// </summary>
        void RemoveRolesFromGroup(int a_groupId, Collection<Int32> a_roleIds);
        IEnumerable<RoleDT> GetActivedInProfile(Int32 a_profId, Int32? a_start, String a_strSortBy, Boolean? a_bAscending, Int32? a_records, out Int32 a_allItemCount);
        /// <summary>
        /// Start and records are non-nullable here, and records follows the sort arguments, so
        /// positional callers must keep this order.
        /// </summary>
        IEnumerable<RoleDT> GetUnactivedInProfile(Int32 a_appId, Int32 a_profId, Int32 a_start, String a_strSortBy, Boolean? a_bAscending, Int32 a_records, out Int32 a_allItemCount);
        IEnumerable<RoleDT> GetActivedInGroup(Int32 a_roleId, Int32? a_start, Int32? a_records, String a_strSortBy, Boolean? a_bAscending, out Int32 a_count);
        IEnumerable<RoleDT> GetUnactivedInGroup(Int32 a_roleId, Int32[] a_filterByApps, Int32? a_start, Int32? a_records, String a_strSortBy, Boolean? a_bAscending, out Int32 a_count);
        IEnumerable<RoleDT> GetUnactivedInApplication(Int32 a_appId, Int32 a_start, String a_strSortBy, Boolean? a_bAscending, Int32 a_records, out Int32 a_allItemCount);
        IEnumerable<RoleDT> GetActivedInApplication(Int32 a_appId, Int32? a_start, Int32? a_records, String a_strSortBy, Boolean? a_bAscending, out Int32 a_allItemCount);
        DataTable ConvertListToDataTable(IEnumerable<RoleDT> a_roles);
        void ActivateRole(Int32 a_roleId);
        void DeactivateRole(Int32 a_roleId);
        /// <summary>
        /// Same leading arguments as GetActivedInProfile, but without the out count.
        /// </summary>
        IEnumerable<RoleDT> GetActivedInProfile_WCF(Int32 a_profId, Int32? a_start, String a_strSortBy, Boolean? a_bAscending, Int32? a_records);
        /// <summary>
        /// Takes only the application id, with no paging or sorting arguments.
        /// </summary>
        IEnumerable<RoleDT> GetActivedInApplication_WCF(Int32 a_appId);
        IEnumerable<RoleDT> Get4AccountInApp_WCF(String a_accountName, Int32 a_appID);
        IEnumerable<RoleDT> Get4AccountInAppPrimary_WCF(String a_accountName, Int32 a_appID);
        Boolean IsValid_WCF(String a_symbol, Int32? a_id, String a_name);
        RoleDT CreateNew_WCF(String a_name, String a_symbol, String a_description, Char a_type);
        void Rename_WCF(Int32 a_roleId, String a_name, String a_symbol, String a_desc);
        void Remove_WCF(Int32 a_roleId);
        RoleDT GetById_WCF(Int32 a_roleId);
        void DeactivateRole_WCF(Int32 a_roleId);
        void ActivateRole_WCF(Int32 a_roleId);
    }
}
