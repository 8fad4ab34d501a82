/*
 * Reads and changes access profiles: queries go through the injected profile repository and are
 * mapped to ProfileDT lists, while writes load entities from DataContext.Current() inside a
 * transaction. Each operation has a private _INT implementation. Two public wrappers call it: a
 * _WCF variant with no permission attribute and a plain variant that demands the VIP_USER_EDT
 * role. Results and failures are reported mostly by raising DomainEvents rather than by
 * exceptions, so callers must observe those events to learn why a write did nothing. Name and date
 * validation runs before any transaction is opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using DataTableConverter;
using Role.ServiceLayer.Interfaces;
using Role.ServiceLayer.Utils;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using Vip.DomainModel.Role;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Environment;

namespace Role.ServiceLayer.Impl
{
    public class ProfileServices : IProfileServices
    {
        /// <summary>
        /// Used only by the query paths; the write paths and GetById_INT bypass it and go straight
        /// to DataContext.Current().
        /// </summary>
        private readonly IProfileRepository m_profileRepository;

        /// <summary>
        /// The repository is stored without a null check, so a null argument only fails later, on
        /// the first query.
        /// </summary>
        public ProfileServices(IProfileRepository a_profileRepository)
        {
            m_profileRepository = a_profileRepository;
        }

        /// <summary>
        /// The _WCF methods carry no PrincipalPermission attribute, so they run for any caller; the
        /// role demand exists only on the non-_WCF methods further down.
        /// </summary>
        public IEnumerable<ProfileDT> FindByRole_WCF(int a_roleId)
        {
            return FindByRole_INT(a_roleId);
        }

        public IEnumerable<ProfileDT> FindByRoleName_WCF(string a_roleName)
        {
            return FindByRoleName_INT(a_roleName);
        }

        public IEnumerable<ProfileDT> Find_WCF(string a_accountName, int a_appId, DateTime? a_timeWhenActive)
        {
            return Find_INT(a_accountName, a_appId, a_timeWhenActive);
        }

        public ProfileDT FindPrimaryProfile_WCF(string a_accountLogin, int a_appId)
        {
            // Asks the repository for the account's profiles active at DateTimeApp.Now and keeps
            // only Primary ones. It returns the first mapped one, or null when there is none.
            // Unlike the other wrappers it has its own body instead of an _INT helper.
            return m_profileRepository.Find(a_accountLogin, a_appId, DateTimeApp.Now).Where(p => p.ProfileType == ProfileType.Primary).Select(o => new ProfileDT(o)).FirstOrDefault();
        }

        public void AddRole_WCF(int a_profileId, int a_roleId)
        {
            AddRole_INT(a_profileId, a_roleId);
        }

        public void RemoveRole_WCF(int a_profileId, int a_roleId)
        {
            RemoveRole_INT(a_profileId, a_roleId);
        }

        public void RemoveProfile_WCF(int a_profileId)
        {
            RemoveProfile_INT(a_profileId);
        }

        public bool ValidateDates_WCF(DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            return ValidateDates_INT(a_dateFrom, a_dateTo);
        }

        public bool AccountHasOtherPrimaryProfileForAppInPeriod_WCF(DateTime? a_dateTimeFrom, DateTime? a_dateTimeTo, int a_appId, int a_profileId, int a_accountId)
        {
            return AccountHasOtherPrimaryProfileForAppInPeriod_INT(a_dateTimeFrom, a_dateTimeTo, a_appId, a_profileId, a_accountId);
        }

        public ProfileDT GetById_WCF(int a_id)
        {
            return GetById_INT(a_id);
        }

        public void Update_WCF(int a_profileId, string a_name, string a_desc, ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo)
        {
            Update_INT(a_profileId, a_name, a_desc, a_profileType, a_activeFrom, a_activeTo);
        }

        public ProfileDT CreateNew_WCF(string a_name, string a_desc, ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo, int a_appId, int a_accId)
        {
            return CreateNew_INT(a_name, a_desc, a_profileType, a_activeFrom, a_activeTo, a_appId, a_accId);
        }

        /// <summary>
        /// The PrincipalPermission demand is checked against the current principal before the body
        /// runs; a caller outside the role gets a SecurityException and AddRole_INT is never
        /// reached.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void AddRole(int a_profileId, int a_roleId)
        {
            AddRole_INT(a_profileId, a_roleId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void RemoveRole(int a_profileId, int a_roleId)
        {
            RemoveRole_INT(a_profileId, a_roleId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void RemoveProfile(int a_id)
        {
            RemoveProfile_INT(a_id);
        }
        
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public bool ValidateDates(DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            return ValidateDates_INT(a_dateFrom, a_dateTo);
        }
            
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public bool AccountHasOtherPrimaryProfileForAppInPeriod(DateTime? a_dateTimeFrom, DateTime? a_dateTimeTo, int a_appId, int a_profileId, int a_accountId)
        {
            return AccountHasOtherPrimaryProfileForAppInPeriod_INT(a_dateTimeFrom, a_dateTimeTo, a_appId, a_profileId, a_accountId);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ProfileDT GetById(int a_id)
        {
            return GetById_INT(a_id);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void Update(int a_profileId, string a_name, string a_desc, ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo)
        {
            Update_INT(a_profileId, a_name, a_desc, a_profileType, a_activeFrom, a_activeTo);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ProfileDT CreateNew(string a_name, string a_desc, ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo, int a_appId, int a_accId)
        {
            return CreateNew_INT(a_name, a_desc, a_profileType, a_activeFrom, a_activeTo, a_appId, a_accId);
        }        

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ProfileDT> Find(int? a_appId, int? a_roleId, int? a_accountId, string a_name, ProfileType? a_profileType, DateTime? a_dateFrom, DateTime? a_dateTo, int[] a_filterByApps, int? a_constraintAccountId, int? a_start, string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount)
        {
            // a_allItemCount comes back from the repository as the total number of matches,
            // separate from the page that a_start and a_records select.
            return Find_INT(a_appId, a_roleId, a_accountId, a_name, a_profileType, a_dateFrom, a_dateTo, a_filterByApps, a_constraintAccountId, a_start, a_strSortBy, a_bAscending, a_records, out a_allItemCount);
        }


        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTable(IEnumerable<ProfileDT> a_profiles)
        {
            // Returns the converter's table for the given profiles; the permission demand applies
            // even though no data access happens here.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_profiles, new string[] { "Application" });

        }

        /// <summary>
        /// A name that is null, empty or only whitespace fails. For example, "   " trims to "", so
        /// RenameErrorEmptyName is raised and false is returned. Otherwise the result of the date
        /// checks decides.
        /// </summary>
        private static bool Validate(string a_name, DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            if (a_name == null || string.IsNullOrEmpty(a_name.Trim()))
            {
                DomainEvents.RenameErrorEmptyName.Raise();
                return false;
            }

            return ValidateDates_INT(a_dateFrom, a_dateTo);
        }

        private static void AddRole_INT(int a_profileId, int a_roleId)
        {
            TraceInfoHelper.TraceInformation();

            // The using block disposes tx on every exit. Commit is called on both branches, so a
            // missing profile or role still ends in a commit, with an Error event.
            using (var tx = DataContext.Current().ContinueTransaction())
            {
                var profile = DataContext.Current().GetById<Profile>(a_profileId);
                var role = DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);

                // Both lookups must succeed; one invalid id is enough to skip the change.
                if (profile != null && role != null)
                {
                    profile.AddRole(role);
                    // The success event is raised before tx.Commit, so it has already fired if the
                    // commit throws.
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.Error.Raise();
                }
                tx.Commit();
            }
        }

        private IEnumerable<ProfileDT> FindByRole_INT(int a_roleId)
        {
            int num;
            // Only the role filter is set; every other filter, paging and sort argument is null
            // and the total count in num is discarded. ToList runs the query here rather than when
            // the caller enumerates.
            return m_profileRepository.Find(null, a_roleId, null, null, null, null, null, null, null, null, null, null, null, out num).Select(a_o => new ProfileDT(a_o)).ToList<ProfileDT>();
        }

        private IEnumerable<ProfileDT> FindByRoleName_INT(string a_roleName)
        {
            // Only the role name is given; the four nulls leave the remaining repository options
            // unset.
            return m_profileRepository.FindByRoleName(a_roleName, null, null, null, null).Select(a_o => new ProfileDT(a_o)).ToList<ProfileDT>();
        }

        private IEnumerable<ProfileDT> Find_INT(string a_accName, int a_appId, DateTime? a_timeWhenActive)
        {
            // a_timeWhenActive is passed through unchanged, including null; how null is treated is
            // decided by the repository.
            return m_profileRepository.Find(a_accName, a_appId, a_timeWhenActive).Select(o => new ProfileDT(o)).ToList<ProfileDT>();
        }

        /// <summary>
        /// Same flow as AddRole_INT: look up both entities, change the profile only if both exist,
        /// and commit on every path.
        /// </summary>
        private static void RemoveRole_INT(int a_profileId, int a_roleId)
        {
            TraceInfoHelper.TraceInformation();

            using (var tx = DataContext.Current().ContinueTransaction())
            {
                var profile = DataContext.Current().GetById<Profile>(a_profileId);
                var role = DataContext.Current().GetById<Vip.DomainModel.Role.Role>(a_roleId);

                if (profile != null && role != null)
                {
                    profile.RemoveRole(role);
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.Error.Raise();
                }

                tx.Commit();
            }
        }

        private static void RemoveProfile_INT(int a_id)
        {
            TraceInfoHelper.TraceInformation();

            using (var tx = DataContext.Current().ContinueTransaction())
            {
                // A missing profile raises RemoveError rather than the generic Error used by the
                // role methods.
                var profile = DataContext.Current().GetById<Profile>(a_id);
                if (profile != null)
                {
                    DataContext.Current().Delete(profile);
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                { 
                    DomainEvents.RemoveError.Raise();
                }

                tx.Commit();
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure raises one event and returns false.
        /// The order is: missing start date, start year before 1900, end year before 1900, then
        /// start after end. A null end date is allowed and skips the last two checks.
        /// </summary>
        private static bool ValidateDates_INT(DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            if (!a_dateFrom.HasValue)
            {
                DomainEvents.DateFromHasToBeFilled.Raise();
                    return false;
            }
            if (a_dateFrom.HasValue)
            {
                // A start of 1899-12-31 fails here with DateFromLessThan1900; 1900-01-01 passes.
                if (a_dateFrom.Value.Year < 1900)
                {
                    DomainEvents.DateFromLessThan1900.Raise();
                    return false;
                }
            }
            if (a_dateTo.HasValue)
            {
                if (a_dateTo.Value.Year < 1900)
                {
                    DomainEvents.DateToLessThan1900.Raise();
                    return false;
                }
            }
            if (a_dateTo.HasValue)
            {
                if (a_dateFrom.HasValue)
                {
                    // CompareTo is positive only when the start is strictly later. From 2020-05-10
                    // to 2020-05-01 fails with DateToLessThanDateFrom, while equal dates return
                    // true.
                    if (a_dateFrom.Value.CompareTo(a_dateTo.Value) > 0)
                    {
                        DomainEvents.DateToLessThanDateFrom.Raise();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Asks for Primary profiles of the given account and application, filtered by the period.
        /// It returns true as soon as one has an Id other than a_profileId, so the profile being
        /// edited is not counted against itself. Results {5, 8} with a_profileId 5 give true; {5}
        /// alone gives false.
        /// </summary>
        private bool AccountHasOtherPrimaryProfileForAppInPeriod_INT(DateTime? a_dateTimeFrom, DateTime? a_dateTimeTo, int a_appId, int a_profileId, int a_accountId)
        {
            //zistenie ci uzivatel ma uz platnu primarnu rolu pre danu aplikaciu
            int AllItemsCount;
            foreach (ProfileDT profile in Find_INT(a_appId, null, a_accountId, null, ProfileType.Primary, a_dateTimeFrom, a_dateTimeTo, null, null, null, null, null, null, out AllItemsCount))
                if (profile.Id != a_profileId)
                    return true;

            return false;
        }

        /// <summary>
        /// The repository call receives a_records ahead of a_strSortBy and a_bAscending, an order
        /// unlike this method's own parameters; keep it when editing the call.
        /// </summary>
        private IEnumerable<ProfileDT> Find_INT(int? a_appId, int? a_roleId, int? a_accountId, string a_name, Vip.DomainModel.Role.ProfileType? a_profileType, DateTime? a_dateFrom, DateTime? a_dateTo, int[] a_filterByApps, int? a_constraintAccountId, int? a_start, string a_strSortBy, bool? a_bAscending, int? a_records, out int a_allItemCount)
        {
            return m_profileRepository.Find(a_appId, a_roleId, a_accountId, a_name, a_profileType, a_dateFrom, a_dateTo, a_filterByApps, a_constraintAccountId, a_start, a_records, a_strSortBy, a_bAscending, out a_allItemCount).Select(a_o => new ProfileDT(a_o)).ToList<ProfileDT>();
        }

        /// <summary>
        /// Reads straight from DataContext without a transaction, trace or event; an unknown id
        /// simply yields null.
        /// </summary>
        private static ProfileDT GetById_INT(int a_id)
        {
            Profile item = DataContext.Current().GetById<Profile>(a_id);
            if (item != null)
            {
                return new ProfileDT(item);
            }
            return null;
        }

        /// <summary>
        /// Validation happens before the transaction is opened, so invalid input opens nothing and
        /// the validation event is the only signal. Because a_activeFrom is non-nullable, the
        /// missing start date check can never fail on this path.
        /// </summary>
        private static void Update_INT(int a_profileId, string a_name, string a_desc, Vip.DomainModel.Role.ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo)
        {
            TraceInfoHelper.TraceInformation();

            if (Validate(a_name, a_activeFrom, a_activeTo))
            {
                using (var tx = DataContext.Current().ContinueTransaction())
                {
                    var profile = DataContext.Current().GetById<Profile>(a_profileId);

                    // An unknown profile id raises Error, and the transaction is still committed.
                    if (profile != null)
                    {
                        profile.Update(a_name, a_desc, a_activeFrom, a_activeTo, a_profileType);
                        DomainEvents.ActionSuccess.Raise();
                    }
                    else
                    {
                        DomainEvents.Error.Raise();
                    }

                    tx.Commit();
                }
            }
        }

        /// <summary>
        /// Returns null in two cases. The first is failed validation, which raises a validation
        /// event. The second is a missing application or account, which raises Error.
        /// </summary>
        private static ProfileDT CreateNew_INT(string a_name, string a_desc, Vip.DomainModel.Role.ProfileType a_profileType, DateTime a_activeFrom, DateTime? a_activeTo, int a_appId, int a_accId)
        {
            TraceInfoHelper.TraceInformation();

            if (Validate(a_name, a_activeFrom, a_activeTo))
            {
                using (var tx = DataContext.Current().ContinueTransaction())
                {
                    var app = DataContext.Current().GetById<Vip.DomainModel.Application.Application>(a_appId);
                    var acc = DataContext.Current().GetById<Vip.DomainModel.Account.Account>(a_accId);
                    if (app == null || acc == null)
                    {
                        DomainEvents.Error.Raise();
                        // This return leaves the using block without calling Commit, so the
                        // transaction is only disposed.
                        return null;
                    }

                    //vytvorenie profilu
                    Profile profile = new Profile(app, acc);
                    // Name, description, dates and type are set before Insert, so the inserted
                    // entity already carries all values.
                    profile.Update(a_name, a_desc, a_activeFrom, a_activeTo, a_profileType);
                    DataContext.Current().Insert(profile);

                    DomainEvents.ActionSuccess.Raise();
                    tx.Commit();

                    // The returned DTO is built from the inserted instance after Commit.
                    return new ProfileDT(profile);
                }
            }
            return null;

        }


    }
}
