/*
 * Reads and changes profiles and their unit links. Public lookups demand the VIP_USER_EDT role and
 * forward to private _INT helpers, while the _WCF entry points and the unit-link methods reach the
 * same helpers or the data context without that demand. Lookups convert domain profiles to
 * ProfileDT. Changes run inside a transaction begun on the current DataContext, call
 * Profile.SetProfile2Unit or RemoveProfile2Unit, and report the outcome both as a bool and as a
 * domain event. ValidateDates checks a date range on its own.
 */
namespace ProfileToHierarchy.ServiceLayer.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Security.Permissions;
    using ProfileToHierarchy.ServiceLayer.DataTransfer;
    using ProfileToHierarchy.ServiceLayer.Interfaces;
    using Vip.DomainModel.Events;
    using Vip.DomainModel.IRepositores;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities;

    public class ProfileServicesImpl : BaseServiceLayer, IProfileServices
    {
        private readonly IProfileRepository m_profileRep;
        private readonly IProfile2UnitRepository m_profile2UnitRep;
        
        public ProfileServicesImpl(IProfileRepository a_profileRep, IProfile2UnitRepository a_profile2UnitRep)
        {
            m_profileRep = a_profileRep;
            m_profile2UnitRep = a_profile2UnitRep;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ProfileDT GetProfileById(int a_id)
        {
            return GetProfileById_INT(a_id);
        }
               
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ProfileDT GetPrimaryAccountProfile(string a_accountLogin, int a_app)
        {
            return GetPrimaryAccountProfile_INT(a_accountLogin, a_app);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ProfileDT> GetProfileByParameters(string a_name, int a_account, string a_applicationName,
            DateTime? a_activeFrom, DateTime? a_activeTo, int[] a_filterByApps, int? a_constraintAccountId, int? a_start, int? a_records,
            string a_strOrderBy, bool? a_bAscending, out int a_totalCount)
        {
            TraceInformation();           
            // ToList converts every returned profile inside this call, and a_totalCount is set by
            // the repository.
            return m_profileRep.FindByParameters(
                a_name, a_account, a_applicationName, a_activeFrom, a_activeTo, a_filterByApps, a_constraintAccountId, a_start,
                a_records, a_strOrderBy, a_bAscending, out a_totalCount).Select(x => new ProfileDT(x)).ToList();
        }
      
        /// <summary>
        /// Moves every profile linked to the old unit onto the new unit within one transaction.
        /// </summary>
        public bool UpdateUnits_WCF(int a_oldUnitID, int a_newUnitID)
        {
            TraceInformation();

            // The relations are loaded before the transaction starts. If there are none, the loop
            // is skipped, the transaction commits and the method returns true.
            var profile2UnitCollection = m_profile2UnitRep.FindByParameters(a_oldUnitID);
            using (var transaction = DataContext.Current().BeginTransaction())
            {
                foreach (var p2uRelation in profile2UnitCollection)
                {
                    var newUnit = DataContext.Current().GetById<Vip.DomainModel.ProfileToUnit.Unit>(a_newUnitID);

                    // A missing new unit fails the first relation. Each successful move raises
                    // ActionSuccess, so callers may see several success events before a later
                    // failure.
                    if (newUnit != null && p2uRelation.Profile.SetProfile2Unit(newUnit))
                    {
                        DomainEvents.ActionSuccess.Raise();
                    }
                    else
                    {
                        DomainEvents.SetUnitProfileError.Raise();
                        // On the first failure the method returns before Commit, leaving the
                        // transaction to its disposal, and later relations are not visited.
                        return false;
                    }
                }
                
                transaction.Commit();
                return true;
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTableProfiles(IEnumerable<ProfileDT> a_profileCollection)
        {
            // The converted columns come from ProfileDT. ApplicationName is added afterwards and
            // filled row by row by matching the Id column.
            DataTable retVal = DataTableConverter.DataTableConverter.ConvertToDataTable(a_profileCollection);
            retVal.Columns.Add("ApplicationName");

            // Keys are Id strings so they match row["Id"].ToString(). Duplicate Ids make
            // ToDictionary throw, and a profile without an Application makes the name lookup
            // throw.
            var profileIdToAppMapper = a_profileCollection.ToDictionary(x => x.Id.ToString(), x => x);

            foreach (DataRow row in retVal.Rows)
            {
                row["ApplicationName"] = profileIdToAppMapper[row["Id"].ToString()].Application.Name;
            }

            return retVal;
        }

        public bool SaveProfile2Unit(int a_profile, int a_unit)
        {
            TraceInformation();

            // Both records are loaded before any transaction. If either is missing, no transaction
            // starts and the method reports SetUnitProfileError.
            var profile = DataContext.Current().GetById<Vip.DomainModel.Role.Profile>(a_profile);
            var unit = DataContext.Current().GetById<Vip.DomainModel.ProfileToUnit.Unit>(a_unit);

            if(profile != null && unit != null)
            {
                using (var transaction = DataContext.Current().BeginTransaction())
                {
                    if (profile.SetProfile2Unit(unit))
                    {
                        DomainEvents.ActionSuccess.Raise();
                        transaction.Commit();
                        return true;
                    }

                    // A refused link still commits the transaction, then falls through to
                    // SetUnitProfileError and returns false.
                    transaction.Commit();
                }
            }

            DomainEvents.SetUnitProfileError.Raise();
            return false;
        }

        public bool UnbindProfile2Unit(int a_profile)
        {
            TraceInformation();

            var profile = DataContext.Current().GetById<Vip.DomainModel.Role.Profile>(a_profile);

            // A profile without any unit link is treated like a missing profile and reports
            // DeleteRelationError.
            if (profile != null && profile.Profile2Unit.FirstOrDefault() != null)
            {
                using (var transaction = DataContext.Current().BeginTransaction())
                {
                    // The link's Id is read before RemoveProfile2Unit, so DeleteById still has it
                    // after the profile drops the link.
                    int id = profile.Profile2Unit.FirstOrDefault().Id;
                    if (profile.RemoveProfile2Unit())
                    {
                        DataContext.Current().DeleteById<Vip.DomainModel.ProfileToUnit.Profile2Unit>(id);
                        DomainEvents.ActionSuccess.Raise();
                        transaction.Commit();
                        return true;
                    }

                    // A refused removal commits the transaction and then reports
                    // DeleteRelationError and returns false.
                    transaction.Commit();
                }
            }

            DomainEvents.DeleteRelationError.Raise();
            return false;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public bool ValidateDates(DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            // Each bound is optional and a null bound skips its checks, so two nulls are valid. A
            // bound whose year is below 1900 is rejected, with From checked before To.
            if (a_dateFrom != null)
            {
                if (a_dateFrom.Value.Year < 1900)
                {
                    DomainEvents.DateFromLessThan1900.Raise();
                    return false;
                }
            }

            if (a_dateTo != null)
            {
                if (a_dateTo.Value.Year < 1900)
                {
                    DomainEvents.DateToLessThan1900.Raise();
                    return false;
                }
            }

            if (a_dateTo != null && a_dateFrom != null)
            {
                // The order check runs only when both bounds are present. Equal dates compare as 0
                // and pass, while a From later than To by even one tick fails.
                if (a_dateFrom.Value.CompareTo(a_dateTo.Value) > 0)
                {
                    DomainEvents.DateToLessThanDateFrom.Raise();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The _WCF methods reach the same helpers without the role demand that the public methods
        /// carry.
        /// </summary>
        public ProfileDT GetProfileById_WCF(int a_id)
        {
            return GetProfileById_INT(a_id);
        }

        public ProfileDT GetPrimaryAccountProfile_WCF(string a_accountLogin, int a_app)
        {
            return GetPrimaryAccountProfile_INT(a_accountLogin, a_app);
        }

        public IEnumerable<AccountDT> GetAccountsForUnitInApplication_WCF(int a_unitId, int a_applicationId)
        {
            return GetAccountsForUnit_INT(a_unitId, a_applicationId);
        }

        /// <summary>
        /// Reads through the current DataContext only. A missing id raises SearchError and returns
        /// null, and the trace records GetProfileById_INT as the caller.
        /// </summary>
        private static ProfileDT GetProfileById_INT(int a_id)
        {
            TraceInformation();
            var profile = DataContext.Current().GetById<Vip.DomainModel.Role.Profile>(a_id);
            if (profile == null)
            {
                DomainEvents.SearchError.Raise();
                return null;
            }

            return new ProfileDT(profile);
        }

        private ProfileDT GetPrimaryAccountProfile_INT(string a_accountLogin, int a_app)
        {
            TraceInformation();
            var foundProfile = m_profileRep.GetPrimaryAccountProfile(a_accountLogin, a_app);

            // Unlike GetProfileById_INT, a miss here returns null without raising any event.
            if (foundProfile != null)
            {
                return new ProfileDT(foundProfile);
            }

            return null;
        }

        /// <summary>
        /// Because this method uses yield return, nothing in it runs, not even the trace or the
        /// repository query, until the caller enumerates the result, and each enumeration repeats
        /// the query.
        /// </summary>
        private IEnumerable<AccountDT> GetAccountsForUnit_INT(int a_unitId, int a_applicationId)
        {
            TraceInformation();

            // The set drops repeated accounts: two profiles of the same account in the same unit
            // and application produce one AccountDT, kept in first-seen order.
            HashSet<int> ids = new HashSet<int>();
            IList<Vip.DomainModel.ProfileToUnit.Profile2Unit> profile2UnitCollection = m_profile2UnitRep.FindByParameters(a_unitId);

            foreach (Vip.DomainModel.ProfileToUnit.Profile2Unit profile2Unit in profile2UnitCollection)
            {
                Vip.DomainModel.Role.Profile profile = profile2Unit.Profile;
                // Profiles of other applications are skipped, and a profile with no Application or
                // Account throws here.
                if (profile.Application.Id == a_applicationId)
                {
                    Vip.DomainModel.Account.Account account = profile.Account;
                    int id = account.Id;
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                        yield return new AccountDT(account);
                    }
                }
            }

        }
    }
}
