/*
 * Exposes role administration: creating, renaming, removing and activating roles, attaching them
 * to applications, and putting them into groups. Each IRoleServices method demands the
 * VIP_USER_EDT principal role. It then either pages a query through the injected role repository
 * and converts each entity to RoleDT, or loads entities through DataContext.Current() inside a
 * transaction. The _WCF methods reach the same private _INT helpers. Outcomes of writes are
 * reported by raising DomainEvents rather than by return values, so callers learn whether a change
 * took effect only by listening for those events.
 */
namespace Role.ServiceLayer.Impl
{
    using Impl;
    using Interfaces;
    using System.Linq;
    using System.Security.Permissions;
    using Vip.DomainModel.IRepositores;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities;
    using DataTableConverter;
    using System.Collections.ObjectModel;    

	/// <summary>
	/// Implements interface IRoleServices
	/// </summary>
	public class RoleServices : IRoleServices
	{
        #region Construcor

        /// <summary>
        /// Implements a constructor for RoleServices
        /// </summary>
        public RoleServices(IRoleRepository a_roleRepository,
                        IApplicationRepository a_appRepository,
                        IProfileRepository a_profileRepository)
        {
            // The role repository serves queries and validation; the application and profile
            // repositories are used only for the usage counts in Remove_INT.
            m_RoleRepository = a_roleRepository;
            m_appRepository = a_appRepository;
            m_profileRepository = a_profileRepository;
        }

        #endregion

        #region implements IRoleServices

        /// <summary>
        /// PrincipalPermission makes the runtime check that the current thread principal is in
        /// VIP_USER_EDT before the body runs, throwing SecurityException otherwise; every
        /// IRoleServices member below carries the same demand.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void ActivateInApplication(int a_roleId, int a_appId)
            {
                Utils.TraceInfoHelper.TraceInformation();
                // The role and the application are loaded in the same transaction that
                // Application.ActivateInApplication changes; Commit runs on both branches, so a
                // missing role or application still ends in a commit, with only ActivationError
                // raised.
                using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().BeginTransaction())
                {
                    Vip.DomainModel.Role.Role role = RentaRel.Framework.Data.DataContext.Current()
                        .GetById<Vip.DomainModel.Role.Role>(a_roleId);
                    Vip.DomainModel.Application.Application app = RentaRel.Framework.Data.DataContext.Current()
                        .GetById<Vip.DomainModel.Application.Application>(a_appId);
                    if (role != null && app != null)
                    {
                        app.ActivateInApplication(role);
                        Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();
                    }
                    else
                        Vip.DomainModel.Events.DomainEvents.ActivationError.Raise();

                    transaction.Commit();
                }
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void DeactivateInApplication(int a_roleId, int a_appId)
            {
                Utils.TraceInfoHelper.TraceInformation();
                // Mirrors ActivateInApplication, calling DeactivateInApplication and raising the
                // Deactivation events instead.
                using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().BeginTransaction())
                {
                    Vip.DomainModel.Role.Role role = RentaRel.Framework.Data.DataContext.Current()
                        .GetById<Vip.DomainModel.Role.Role>(a_roleId);
                    Vip.DomainModel.Application.Application app = RentaRel.Framework.Data.DataContext.Current()
                        .GetById<Vip.DomainModel.Application.Application>(a_appId);
                    if (role != null && app != null)
                    {
                        app.DeactivateInApplication(role);
                        Vip.DomainModel.Events.DomainEvents.DeactivationSuccess.Raise();
                    }
                    else
                        Vip.DomainModel.Events.DomainEvents.DeactivationError.Raise();

                    transaction.Commit();
                }
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public RoleDT CreateNew(string a_name, string a_symbol, string a_description, char a_type)
            {
                // Delegates to CreateNew_INT, which CreateNew_WCF shares, so both entry points
                // create roles the same way.
                return CreateNew_INT(a_name, a_symbol, a_description, a_type);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public RoleDT GetById(int a_roleId)
            {
                return GetById_INT(a_roleId);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> GetActivedInApplication(int a_appId,
                                                                                        int? a_start, int? a_records,
                                                                                        string a_strSortBy,
                                                                                        bool? a_bAscending,
                                                                                        out int a_allItemCount)
            {
                // The repository takes the sort field and direction before the page size, so
                // a_records moves to fifth place here; ToList materialises the RoleDT conversion
                // before the method returns.
                return m_RoleRepository.GetActivedInApplication(a_appId, a_start, a_strSortBy, a_bAscending, a_records, out a_allItemCount)
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void Remove(int a_roleId)
            {
                Remove_INT(a_roleId);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void AddToGroup(Collection<int> a_roleIds, int a_groupId)
            {
                Utils.TraceInfoHelper.TraceInformation();
                using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().BeginTransaction())
                {
                    // The group is loaded once and reused for every role id in the list.
                    Vip.DomainModel.Role.Role group = RentaRel.Framework.Data.DataContext.Current()
                        .GetById<Vip.DomainModel.Role.Role>(a_groupId);

                    foreach (int roleId in a_roleIds)
                    {
                        Vip.DomainModel.Role.Role role = RentaRel.Framework.Data.DataContext.Current()
                            .GetById<Vip.DomainModel.Role.Role>(roleId);
                        // The else belongs to the inner if, so a role id that does not load, or a
                        // missing group, is skipped silently; only a role that
                        // CheckIfAddingIsAllowed refuses stops the loop.
                        if (role != null && group != null)
                            if (CheckIfAddingIsAllowed(role, group))
                                group.AddRole(role);
                            else
                            {
                                // One refused role undoes every role already added in this call
                                // and raises no event. For example, with ids {4, 9} where 9 is
                                // refused, the group is left as it was, including role 4.
                                transaction.Rollback();
                                return;
                            }
                    }

                    // Also reached for an empty id list or when no id loaded, so ActionSuccess
                    // does not prove that anything was added.
                    Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();
                    transaction.Commit();
                }
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public bool CheckIfAddingIsAllowed(Vip.DomainModel.Role.Role a_roleToAdd, Vip.DomainModel.Role.Role a_groupToAddTo)
            {
                // Roles of type 'R' may join any group without checks. Any other type is refused
                // when it is the target group itself or when the target appears in its
                // GetAllChildren. For example, if GetAllChildren(5) contains 7, adding 5 into 7
                // returns false, since 7 would then contain a role that already contains it.
                if (a_roleToAdd.Type == 'R')
                    return true;
                if (a_roleToAdd.Id == a_groupToAddTo.Id)
                    return false;
                if (m_RoleRepository.GetAllChildren(a_roleToAdd.Id).Contains(a_groupToAddTo))
                    return false;

                return true;
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void RemoveRolesFromGroup(int a_groupId, System.Collections.ObjectModel.Collection<int> a_roleIds)
            {
                Utils.TraceInfoHelper.TraceInformation();
                using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().BeginTransaction())
                {
                    // error records that the group or a role id failed to load; the first such id
                    // stops the loop, rolls back every removal already made in this call and
                    // raises Error instead of ActionSuccess.
                    bool error = false;
                    Vip.DomainModel.Role.Role group = RentaRel.Framework.Data.DataContext.Current()
                        .GetById<Vip.DomainModel.Role.Role>(a_groupId);

                    foreach (int roleId in a_roleIds)
                    {
                        Vip.DomainModel.Role.Role role = RentaRel.Framework.Data.DataContext.Current()
                            .GetById<Vip.DomainModel.Role.Role>(roleId);
                        if (role != null && group !=null)
                            group.RemoveRole(role);
                        else
                        {
                            error = true;
                            break;
                        }
                    }
                    if (!error)
                    {
                        Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();
                        transaction.Commit();
                    }
                    else
                    {
                        Vip.DomainModel.Events.DomainEvents.Error.Raise();
                        transaction.Rollback();
                    }
                }
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> Find(string a_name, string a_symbol, bool? a_activity,
                                                                                bool? a_isGroup, int[] a_filterByApps, 
                                                                                int? a_start, int? a_records,
                                                                                string a_strSortBy, bool? a_bAscending,
                                                                                out int a_allItemCount)
            {
                // Arguments pass to the repository in the same order they arrive, unlike
                // GetActivedInApplication, which reorders the page size.
                return m_RoleRepository.Find(a_name, a_symbol, a_activity, a_isGroup, a_filterByApps,a_start, a_records,
                                             a_strSortBy, a_bAscending, out a_allItemCount)
                            .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void Rename(int a_roleId, string a_name, string a_symbol, string a_desc)
            {
                Rename_INT(a_roleId, a_name, a_symbol, a_desc);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> GetActivedInProfile(int a_profId, int? a_start,
                                                                                                string a_strSortBy,
                                                                                                bool? a_bAscending,
                                                                                                int? a_records,
                                                                                                out int a_allItemCount)
            {
                return m_RoleRepository.GetActivedInProfile(a_profId, a_start, a_strSortBy, a_bAscending, a_records, out a_allItemCount)
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> GetUnactivedInProfile(int a_appId, int a_profId,
                                                                                    int a_start, string a_strSortBy, 
                                                                                    bool? a_bAscending, int a_records,
                                                                                    out int a_allItemCount)
            {
                // Start and page size are non-nullable here, so every call to this query is paged.
                return m_RoleRepository.GetUnactivedInProfile(a_appId, a_profId, a_start, a_strSortBy, a_bAscending, a_records,
                                                                                            out a_allItemCount)                    
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> GetUnactivedInApplication(int a_appId,
                                                                                    int a_start, string a_strSortBy,
                                                                                    bool? a_bAscending, int a_records,
                                                                                    out int a_allItemCount)
            {
                // The repository method is the plural GetUnactivedInApplications, with sort
                // arguments again ahead of the page size.
                return m_RoleRepository.GetUnactivedInApplications(a_appId, a_start, a_strSortBy, a_bAscending, a_records,
                                                                                            out a_allItemCount)
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Data.DataTable ConvertListToDataTable(System.Collections.Generic.IEnumerable<RoleDT> a_roles)
            {                
                // The shape of the returned table is decided entirely by DataTableConverter from
                // the RoleDT type.
                return DataTableConverter.ConvertToDataTable<RoleDT>(a_roles);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void ActivateRole(int a_roleId)
            {
                ActivateRole_INT(a_roleId);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public void DeactivateRole(int a_roleId)
            {
                DeactivateRole_INT(a_roleId);
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> GetActivedInGroup(int a_roleId,
                                                                                                    int? a_start,
                                                                                                    int? a_records,
                                                                                                    string a_strSortBy,
                                                                                                    bool? a_bAscending,
                                                                                                    out int a_count)
            {
                // Unlike the application and profile queries, the group query takes a_records
                // straight after a_start.
                return m_RoleRepository.GetActivedInGroup(a_roleId, a_start, a_records, a_strSortBy, a_bAscending, out a_count)
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public System.Collections.Generic.IEnumerable<RoleDT> GetUnactivedInGroup(int a_roleId, int[] a_filterByApps,
                                                                                            int? a_start, int? a_records,
                                                                                            string a_strSortBy,
                                                                                            bool? a_bAscending,
                                                                                            out int a_count)
            {
                return m_RoleRepository.GetUnactivedInGroup(a_roleId, a_filterByApps, a_start, a_records, a_strSortBy, a_bAscending, out a_count)
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }

            [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
            public bool IsValid(string a_symbol, int? a_id, string a_name)
            {
                // Shares IsValid_INT with IsValid_WCF, so both apply the same checks and raise the
                // same events.
                return IsValid_INT(a_symbol, a_id, a_name);
            }
            #endregion

        #region WCF Services

            /// <summary>
            /// Gets all activited in application roles.
            /// </summary>
            /// <param name="a_appId">The application id.</param>
            /// <returns>Collection of RoleDT.</returns>
            public System.Collections.Generic.IEnumerable<RoleDT> GetActivedInApplication_WCF(int a_appId)
            {
                // Builds a flat list in which ordinary roles are added as they are and each
                // activated group is replaced by the roles activated in it. The group results are
                // added without further expansion. No paging or sorting is requested, and the
                // counts written to a_count are discarded.
                System.Collections.Generic.IList<RoleDT> result = new System.Collections.Generic.List<RoleDT>();
                int a_count = 0;
                foreach (var role in m_RoleRepository.GetActivedInApplication(a_appId, null, null, null, null, out a_count))
                {
                    if (role.Type != System.Convert.ToChar(Vip.DomainModel.Role.ROLE_TYPE.GROUP))
                        result.Add(new RoleDT(role));
                    else
                    {
                        // Calls the private helper, which has no permission demand, and passes an
                        // empty sort string where the outer query passes null.
                        foreach (var roleInGroup in this.GetActivedInGroup_INT(role.Id, null, null, "", null, out a_count))
                            result.Add(roleInGroup);
                    }
                }
                return result;
            }

            /// <summary>
            /// Gets the role list for account in application.
            /// </summary>
            /// <param name="a_accountName">Name of the account.</param>
            /// <param name="a_appID">The application ID.</param>
            /// <returns>Collection of RoleDT.</returns>
            public System.Collections.Generic.IEnumerable<RoleDT> Get4AccountInApp_WCF(string a_accountName, int a_appID)
            {
                // Unpaged; the repository alone decides which roles the named account has in the
                // application.
                return m_RoleRepository.Get4AccountInApp(a_accountName, a_appID).Select(a_o => new RoleDT(a_o)).ToList();
            }

            /// <summary>
            /// Gets the role list for primary account in application.
            /// </summary>
            /// <param name="a_accountName">Name of the account.</param>
            /// <param name="a_appID">The application ID.</param>
            /// <returns>Collection of RoleDT.</returns>
            public System.Collections.Generic.IEnumerable<RoleDT> Get4AccountInAppPrimary_WCF(string a_accountName, int a_appID)
            {
                return m_RoleRepository.Get4AccountInAppPrimary(a_accountName, a_appID).Select(a_o => new RoleDT(a_o)).ToList();
            }


            /// <summary>
            /// implements an interface method
            /// </summary>
            public bool IsValid_WCF(string a_symbol, int? a_id, string a_name)
            {
                // Same checks as IsValid, reached without the VIP_USER_EDT attribute that the
                // IRoleServices methods carry.
                return IsValid_INT(a_symbol, a_id, a_name);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            /// <returns>Role DT</returns>
            public RoleDT CreateNew_WCF(string a_name, string a_symbol, string a_description, System.Char a_type)
            {
                return CreateNew_INT(a_name, a_symbol, a_description, a_type);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            public void Rename_WCF(int a_roleId, string a_name, string a_symbol, string a_desc)
            {
                Rename_INT(a_roleId, a_name, a_symbol, a_desc);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            public void Remove_WCF(int a_roleId)
            {
                Remove_INT(a_roleId);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            /// <returns>RoleDT</returns>
            public RoleDT GetById_WCF(int a_roleId)
            {
                return GetById_INT(a_roleId);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            public void DeactivateRole_WCF(int a_roleId)
            {
                DeactivateRole_INT(a_roleId);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            public void ActivateRole_WCF(int a_roleId)
            {
                ActivateRole_INT(a_roleId);
            }

            /// <summary>
            /// implements an interface method
            /// </summary>
            public System.Collections.Generic.IEnumerable<RoleDT> GetActivedInProfile_WCF(int a_profId, int? a_start,
                                                                                            string a_strSortBy,
                                                                                            bool? a_bAscending,
                                                                                            int? a_records)
            {
                // The repository signature requires a count, but the count is not returned to WCF
                // callers.
                int allItemCount = 0;

                return m_RoleRepository.GetActivedInProfile(a_profId, a_start, a_strSortBy, a_bAscending, a_records,
                                                                                            out allItemCount)
                    .Select(a_o => new RoleDT(a_o)).ToList();
            }
            
            /// <summary>
            /// A private copy of GetActivedInGroup without the permission attribute, used by
            /// GetActivedInApplication_WCF to expand groups.
            /// </summary>
            private System.Collections.Generic.IEnumerable<RoleDT> GetActivedInGroup_INT(int a_roleId,
                                                                                                int? a_start,
                                                                                                int? a_records,
                                                                                                string a_strSortBy,
                                                                                                bool? a_bAscending,
                                                                                                out int a_count)
            {
                return
                    m_RoleRepository.GetActivedInGroup(a_roleId, a_start, a_records, a_strSortBy, a_bAscending, out a_count)
                        .Select(a_o => new RoleDT(a_o)).ToList();
            }
        #endregion

        private bool IsValid_INT(string a_symbol, int? a_id, string a_name)
        {
            // Whitespace-only names count as empty. The checks run in order and stop at the first
            // failure; each one raises a RenameError event, even when the validation precedes a
            // create.
            if (a_name == null || string.IsNullOrEmpty(a_name.Trim()))
            {
                Vip.DomainModel.Events.DomainEvents.RenameErrorEmptyName.Raise();
                return false;
            }

            if (a_symbol == null || string.IsNullOrEmpty(a_symbol.Trim()))
            {
                Vip.DomainModel.Events.DomainEvents.RenameErrorEmptySymbol.Raise();
                return false;
            }

            // Two or more roles already holding the symbol are refused outright, since
            // FindBySymbol below returns only a single role.
            if (m_RoleRepository.CountRoleFindBySymbol(a_symbol) > 1)
            {
                Vip.DomainModel.Events.DomainEvents.RenameErrorNameExist.Raise();
                return false;
            }

            Vip.DomainModel.Role.Role role = m_RoleRepository.FindBySymbol(a_symbol);
            // A symbol held by the role being edited is accepted. For example, a symbol held by
            // role 3 passes for a_id 3 but fails for a_id 8, and fails for a null a_id, as when
            // checking a new role, because 3 != null is true.
            if (role != null && (role.Id != a_id))
            {
                Vip.DomainModel.Events.DomainEvents.RenameErrorNameExist.Raise();
                return false;
            }

            return true;
        }
            
        private static RoleDT CreateNew_INT(string a_name, string a_symbol, string a_description, System.Char a_type)
        {
            Utils.TraceInfoHelper.TraceInformation();
            // Like every _INT helper, this uses ContinueTransaction, whereas the public
            // application and group methods call BeginTransaction. No validation happens here;
            // IsValid is a separate call.
            using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().ContinueTransaction())
            {
                Vip.DomainModel.Role.Role role = new Vip.DomainModel.Role.Role();
                // This Update overload takes the type; Rename_INT uses the three-argument
                // overload, so in this class a role's type is set only when the role is created.
                role.Update(a_name, a_symbol, a_description, a_type);
                RentaRel.Framework.Data.DataContext.Current().Insert(role);
                Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();
                transaction.Commit();
                return new RoleDT(role);
            }
        }

        private static void Rename_INT(int a_roleId, string a_name, string a_symbol, string a_desc)
        {
            Utils.TraceInfoHelper.TraceInformation();
            using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().ContinueTransaction())
            {                
                Vip.DomainModel.Role.Role role = RentaRel.Framework.Data.DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);
                // An unknown id raises Error, yet the transaction is still committed.
                if (role != null)
                {
                    role.Update(a_name, a_symbol, a_desc);
                    Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();
                }
                else
                    Vip.DomainModel.Events.DomainEvents.Error.Raise();

                transaction.Commit();
            }
        }

        private void Remove_INT(int a_roleId)
        {
            Utils.TraceInfoHelper.TraceInformation();
            using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().ContinueTransaction())
            {
                Vip.DomainModel.Role.Role role = RentaRel.Framework.Data.DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);
                if (role != null)
                {
                    // A role still counted by any application or profile is not deleted; the
                    // method raises CantDeleteCauseIsRelated and returns before reaching Commit.
                    if (m_appRepository.CountByRole(role.Id) > 0
                        || m_profileRepository.CountByRole(role.Id) > 0)
                    {
                        Vip.DomainModel.Events.DomainEvents.CantDeleteCauseIsRelated.Raise();
                        return;
                    }
                    RentaRel.Framework.Data.DataContext.Current().Delete(role);
                    Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();


                }
                else
                    Vip.DomainModel.Events.DomainEvents.RemoveError.Raise();


                // Reached after a delete or an unknown id, but not after the related-role return
                // above.
                transaction.Commit();
            }
        }


        private static RoleDT GetById_INT(int a_roleId)
        {
            Utils.TraceInfoHelper.TraceInformation();

            // Reads outside any transaction and returns null for an unknown id, raising no event.
            Vip.DomainModel.Role.Role r = RentaRel.Framework.Data.DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);
            if (r != null)
            {
                r.IsGroup();
            }
            if (r != null)
                return new RoleDT(r);
            else
                return null;
        }
        
        #region helper methods

        /// <summary>
        /// Public and static; it needs no repositories because it reads the role through
        /// DataContext.Current().
        /// </summary>
        public static void ActivateRole_INT(int a_roleId)
        {
            Utils.TraceInfoHelper.TraceInformation();
            using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().ContinueTransaction())
            {                
                Vip.DomainModel.Role.Role r = RentaRel.Framework.Data.DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);
                if (r != null)
                {
                    // Both branches commit; an unknown id is reported only by ActivationError.
                    r.Activate();
                    Vip.DomainModel.Events.DomainEvents.ActionSuccess.Raise();
                }
                else
                    Vip.DomainModel.Events.DomainEvents.ActivationError.Raise();

                transaction.Commit();
            }
        }

        /// <summary>
        /// Mirrors ActivateRole_INT, calling Deactivate and raising DeactivationSuccess or
        /// DeactivationError.
        /// </summary>
        public static void DeactivateRole_INT(int a_roleId)
        {
            Utils.TraceInfoHelper.TraceInformation();
            using (ITransaction transaction = RentaRel.Framework.Data.DataContext.Current().ContinueTransaction())
            {                
                Vip.DomainModel.Role.Role r = RentaRel.Framework.Data.DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);
                if (r != null)
                {
                    r.Deactivate();
                    Vip.DomainModel.Events.DomainEvents.DeactivationSuccess.Raise();
                }
                else
                    Vip.DomainModel.Events.DomainEvents.DeactivationError.Raise();

                transaction.Commit();
            }
        }
        #endregion
		
		#region private fields declaration	

        /// <summary>
        /// Assigned only in the constructor and never replaced, so every call on an instance shares
        /// these repositories.
        /// </summary>
        private readonly Vip.DomainModel.IRepositores.IRoleRepository m_RoleRepository;
        private readonly Vip.DomainModel.IRepositores.IApplicationRepository m_appRepository;
        private readonly Vip.DomainModel.IRepositores.IProfileRepository m_profileRepository;
        #endregion
    }
}
