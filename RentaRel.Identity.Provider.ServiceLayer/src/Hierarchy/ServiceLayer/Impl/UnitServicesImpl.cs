/*
 * Implements the unit service: creating, validating, updating, activating, publishing, merging and
 * removing organisational units, searching them, and exchanging their versions as syndication
 * items. Most operations load a `Unit` through `DataContext.Current()`, change it through its own
 * domain methods inside an `ITransaction`, and report the outcome by raising `DomainEvents` or by
 * returning a `(bool, string)` tuple built from `PolishResources`. Searches are handed to one of
 * two injected repositories and their results are wrapped as `UnitDT` objects. Merging runs as a
 * chain: both units must be published and share no hierarchy, then profile links, hierarchy
 * relations, the slave unit's state and its master reference are changed under one transaction
 * that is committed or rolled back at the end. Version import checks that the unit's type exists
 * locally before changing the unit, and it returns the syndication items that must be applied
 * first.
 */
namespace Hierarchy.ServiceLayer.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Security.Permissions;
    using System.ServiceModel.Syndication;
    using System.Text;
    using System.Text.RegularExpressions;
    using History.ServiceLayer.Interface;
    using History.ServiceLayer.Versions;
    using Hierarchy.DomainModel;
    using Hierarchy.DomainModel.IRepositories;
    using Hierarchy.DomainModel.Versions;
    using DataTableConverter;
    using RentaRel.Framework;
    using RentaRel.Framework.AuthorizationProviders;
    using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities;
    using RentaRel.Framework.Log;
    using IUnit = Vip.DomainModel.IRepositores.IUnitRepository;
    using Resources = RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources;

    /// <summary>
    /// Service facade over units; it also acts as a version provider, so modified units can be
    /// published as syndication items and incoming versions applied back through `ProcessVersion`.
    /// </summary>
    public class UnitServicesImpl : BaseServiceLayer, IUnitServices, IVersionProvider
    {
        /// <summary>
        /// Repository used for storing new units, for listing all units and for the master/slave
        /// search behind the merged-units query.
        /// </summary>
        private readonly IUnitRepository m_repository;
        /// <summary>
        /// Repository of profile-to-unit links; during a merge, the links of the old unit are moved
        /// to the new unit.
        /// </summary>
        private readonly IProfile2UnitRepository m_profile2UnitRep;
        /// <summary>
        /// The `IUnit` alias repository; it runs the filtered, paged search used by `Find`, and
        /// through it by the parameter queries and by the uniqueness check in
        /// `GetValidationStatus`.
        /// </summary>
        private readonly IUnit m_UnitRepository;

        /// <summary>
        /// All three repositories come from the caller; none of them is checked for null.
        /// </summary>
        public UnitServicesImpl(IUnitRepository a_huRepository, IUnit a_unitRepository, IProfile2UnitRepository a_profile2UnitRep)
        {
            this.m_repository = a_huRepository;
            this.m_UnitRepository = a_unitRepository;
            this.m_profile2UnitRep = a_profile2UnitRep;
        }

        /// <summary>
        /// Resolves the history service from `ObjectBuilder` on every access; it records the merge
        /// note in `UpdateUnitsMasterUnit`.
        /// </summary>
        private static IHistoryService HisotryService
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<IHistoryService>(); }
        }

        /// <summary>
        /// Resolves an `IUnitServices` instance from `ObjectBuilder` on every access, so merge
        /// steps reached through it go through the resolved instance rather than through `this`.
        /// </summary>
        private static IUnitServices UnitServices
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<IUnitServices>(); }
        }

        /// <summary>
        /// Resolves the relation service used during merging to find common hierarchies and to
        /// rewrite master and slave fields.
        /// </summary>
        private static IUnitRelationServices UnitRelationServices
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<IUnitRelationServices>(); }
        }

        /// <summary>
        /// Opens a new transaction, activates the unit with the given id and raises
        /// `ActionSuccess`; a missing id raises `Error` instead.
        /// </summary>
        public void ActivatedUnit(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().BeginTransaction())
            {
                Unit unitToActivate = DataContext.Current().GetById<Unit>(a_id);
                if (unitToActivate != null)
                {
                    unitToActivate.Activate();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.Error.Raise();
                }

                // Commit runs in both branches, so when the id is not found an empty transaction
                // is committed after `Error` is raised.
                tx.Commit();
            }
        }

        /// <summary>
        /// Builds a new unit with a fresh Guid and the looked-up type, validates it, stores it and
        /// returns its DTO.
        /// </summary>
        public UnitDT CreateNewUnit(string a_name, string a_description, string a_ident, string a_identSecond, string a_city, string a_street, string a_street_no, string a_zip_code, Guid? a_type)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().BeginTransaction())
            {
                UnitType typeOfUnit = DataContext.Current().GetById<UnitType>(a_type);
                Unit unitToSave = new Unit(Guid.NewGuid(), a_name, a_description, a_ident, a_identSecond, typeOfUnit, a_city, a_street, a_street_no, a_zip_code);

                // When `Validate(false)` rejects the unit, the method returns null before `Store`
                // and `Commit`, so nothing is saved.
                if (!unitToSave.Validate(false))
                {
                    return null;
                }

                this.m_repository.Store(unitToSave);

                tx.Commit();

                return new UnitDT(unitToSave);
            }
        }

        /// <summary>
        /// Same pattern as `ActivatedUnit` but calls `Deactivate`, and it uses
        /// `ContinueTransaction`, so it can join the transaction opened by `ContinueMerging`.
        /// </summary>
        public void DeactivatedUnit(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().ContinueTransaction()) 
            {
                Unit unitToDeactivate = DataContext.Current().GetById<Unit>(a_id);
                if (unitToDeactivate != null)
                {
                    unitToDeactivate.Deactivate();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.Error.Raise();
                }

                tx.Commit();
            }
        }
        /// <summary>
        /// Unpublishes the unit with the given id under `ContinueTransaction`; a missing id raises
        /// `Error`, and the commit still runs in both cases.
        /// </summary>
        public void UnPublishUnit(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().ContinueTransaction())
            {
                Unit unitToDeactivate = DataContext.Current().GetById<Unit>(a_id);
                if (unitToDeactivate != null)
                {
                    unitToDeactivate.UnPublish();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.Error.Raise();
                }

                tx.Commit();
            }
        }

        /// <summary>
        /// Converts the DTOs to a table and fills each row's `City` column and its `UnitType`
        /// column; the `UnitType` column is expected to come from the conversion, because only
        /// `City` is added here. The PrincipalPermission demands on this and the other attributed
        /// members are checked against the current principal before the body runs.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public DataTable GetDataTableUnit(IEnumerable<UnitDT> a_hierarchyUnitCollection)
        {
            BaseServiceLayer.TraceInformation();

            DataTable returnTable = a_hierarchyUnitCollection.ConvertToDataTable();
            // Rows are matched back to their DTOs through the id as a string; `ToDictionary`
            // throws when two DTOs share an id.
            Dictionary<string, UnitDT> unitDictionary =
                a_hierarchyUnitCollection.ToDictionary(x => x.Id.ToString());
            // `City` is added after the conversion, so it starts empty in every row.
            returnTable.Columns.Add("City");

            foreach (DataRow row in returnTable.Rows)
            {
                // Both values are written only when the DTO has an address and a unit type; if
                // either is null, the row keeps an empty `City` and whatever `UnitType` the
                // conversion produced.
                if (unitDictionary[row["Id"].ToString()].Address != null
                    && unitDictionary[row["Id"].ToString()].UnitType != null)
                {
                    row["City"] = unitDictionary[row["Id"].ToString()].Address.City;
                    row["UnitType"] = unitDictionary[row["Id"].ToString()].UnitType.Symbol;
                }
            }

            return returnTable;
        }

        /// <summary>
        /// Role-checked lookup that returns the unit as a DTO; a missing id raises `SearchError`
        /// and returns null (see `GetUnitById_INT`).
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public UnitDT GetUnitById(int a_id)
        {
            return UnitServicesImpl.GetUnitById_INT(a_id);
        }

        /// <summary>
        /// Returns every unit from `m_repository` as entities, not DTOs, along with the total count
        /// the repository reports.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IEnumerable<Unit> GetAllUnits(out int a_totalCount)
        {
            BaseServiceLayer.TraceInformation();

            return this.FindAll(out a_totalCount);
        }

        /// <summary>
        /// Role-checked lookup that returns the entity itself; a missing id raises `SearchError`
        /// and returns null.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Unit GetUnitNotDTById(int a_id)
        {
            return UnitServicesImpl.GetUnitNotDTById_INT(a_id);
        }

        /// <summary>
        /// Role-checked entry point; it passes every filter, paging and sorting argument on to
        /// `GetUnitsByParameters_IMPL` unchanged.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IEnumerable<UnitDT> GetUnitsByParameters(
            int? a_excludedID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type,
            bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_accountId, int[] a_filterByApps, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending,
            out int a_totalCount)
        {
            return this.GetUnitsByParameters_IMPL(
                a_excludedID, 
                a_name, 
                a_primaryId, 
                a_secondaryId, 
                a_uniqueId, 
                a_city, 
                a_street, 
                a_type, 
                a_active, 
                a_publish, 
                a_notHierarchyId, 
                a_isInHierarchy, 
                a_accountId, 
                a_filterByApps, 
                a_start, 
                a_records, 
                a_strSortBy, 
                a_bAscending, 
                out a_totalCount);
        }

        /// <summary>
        /// Role-checked entry point for the slaves of a master unit; it forwards everything to
        /// `GetMergedUnitsByParameters_IMPL`.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IEnumerable<UnitDT> GetMergedUnitsByParameters(int? a_masterID, string a_name, string a_ident, string a_ident_secound, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type,
           bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            return this.GetMergedUnitsByParameters_IMPL(a_masterID, a_name, a_ident, a_ident_secound, a_uniqueId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy, a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount);
        }

        /// <summary>
        /// Unattributed variant for service callers: excluded id, account, application filter, sort
        /// column and sort direction are all passed as null.
        /// </summary>
        public IEnumerable<UnitDT> GetUnitsByParameters_WCF(string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type,
           bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, out int a_totalCount)
        {
            return GetUnitsByParameters_IMPL(null, a_name, a_primaryId, a_secondaryId, a_uniqueId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy, null, null, a_start, a_records, null, null, out a_totalCount);
        }

        /// <summary>
        /// Runs the master/slave search through `FindSlaves` and returns the DTO list.
        /// </summary>
        public IEnumerable<UnitDT> GetMergedUnitsByParameters_IMPL(int? a_masterID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type,
               bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, 
               out int a_totalCount)
        {
            BaseServiceLayer.TraceInformation();
           
            var result = this.FindSlaves(a_masterID, a_name, a_primaryId, a_secondaryId, a_uniqueId, a_city, a_street, a_type, a_active, a_publish, a_notHierarchyId, a_isInHierarchy, a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount);
            // `ActionSuccess` is raised only when the search finds nothing; a non-empty result
            // raises no event here.
            if (a_totalCount == 0)
            {
                DomainEvents.ActionSuccess.Raise();
            }

            return result;
        }
        /// <summary>
        /// Shared body of the parameter searches: it calls `Find` and raises `ActionSuccess` only
        /// when the total count is zero.
        /// </summary>
        public IEnumerable<UnitDT> GetUnitsByParameters_IMPL(
            int? a_excludedID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, string a_city, string a_street, Guid? a_type, 
            bool? a_active, bool? a_publish, int? a_notHierarchyId, bool? a_isInHierarchy, int? a_accountId, 
            int[] a_filterByApps, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            BaseServiceLayer.TraceInformation();
            var result = this.Find(
                a_excludedID, 
                a_name, 
                a_primaryId, 
                a_secondaryId, 
                a_uniqueId, 
                a_city, 
                a_street, 
                a_type, 
                a_active, 
                a_publish, 
                a_notHierarchyId, 
                a_isInHierarchy, 
                a_accountId, 
                a_filterByApps, 
                a_start, 
                a_records, 
                a_strSortBy, 
                a_bAscending, 
                out a_totalCount);

            if (a_totalCount == 0)
            {
                DomainEvents.ActionSuccess.Raise();
            }

            return result;
        }

        /// <summary>
        /// Returns only the flag from `GetValidationStatus`, dropping its message.
        /// </summary>
        public bool IsValid(int? a_id, string a_name, string a_description, string a_primaryId, string a_secondaryId, string a_city, string a_street, string a_street_no, string a_zip_code, string a_typeGuid)
        {
            return this.GetValidationStatus(
                a_id,
                a_name,
                a_description,
                a_primaryId,
                a_secondaryId,
                a_city,
                a_street,
                a_street_no,
                a_zip_code,
                a_typeGuid)
                .Item1;
        }

        /// <summary>
        /// Checks the fields one at a time in a fixed order and returns the first failure with its
        /// resource message, or `(true, UnitSaveSuccess)` when all checks pass. The order is: name,
        /// primary id, primary id uniqueness, city, type Guid, description length and zip code.
        /// </summary>
        public Tuple<bool, string> GetValidationStatus(int? a_id, string a_name, string a_description, string a_primaryId, string a_secondaryId, string a_city, string a_street, string a_street_no, string a_zip_code, string a_typeGuid)
        {
            BaseServiceLayer.TraceInformation();

            if (string.IsNullOrEmpty(a_name))
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.UnitHasEmptyName);
            }

            if (string.IsNullOrEmpty(a_primaryId))
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.EmptyIdentError);
            }

            // Uniqueness check: this searches by primary id alone, with `a_isInHierarchy` set to
            // false. Any hit whose id differs from `a_id` counts as a clash; when `a_id` is null,
            // as it is for a new unit, every hit counts.
            if (!string.IsNullOrEmpty(a_primaryId))
            {
                int a_totalCount;
                var resultFind = this.Find(null, null, a_primaryId, null, null, null, null, null, null, null, null, false, null, null, null, null, null, null, out a_totalCount);

                if (resultFind != null)
                {
                    foreach (var unit in resultFind)
                    {
                        // When editing unit 7, a hit with id 7 is the unit itself and is skipped;
                        // a hit with id 9 returns `IdentExistError`.
                        if (unit.Id != a_id)
                        {
                            return new Tuple<bool, string>(false, Resources.PolishResources.IdentExistError);
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(a_city))
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.EmptyCityError);
            }

            // The type must be non-empty, must not be "-1", and must be accepted by `NotGuid`,
            // which returns true when the string parses as a Guid.
            if (string.IsNullOrEmpty(a_typeGuid) || a_typeGuid == "-1" || !NotGuid(a_typeGuid))
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.TypeNotSelectedError);
            }

            if (a_description != null && a_description.Length > 250)
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.TypeNotSelectedError);
            }

            // The zip code is optional; blank or whitespace-only input skips the pattern check.
            if (!string.IsNullOrEmpty(a_zip_code) && !string.IsNullOrEmpty(a_zip_code.Trim()))
            {
                // The pattern wants two digits, a space, a hyphen, a space and three digits once
                // trimmed: "00 - 950" passes, but "00-950" fails.
                Regex rx = new Regex(@"^(\d{2} - \d{3})$");
                if (!rx.IsMatch(a_zip_code.Trim()))
                {
                    return new Tuple<bool, string>(false, Resources.PolishResources.WrongZipCode);
                }
            }

            return new Tuple<bool, string>(true, Resources.PolishResources.UnitSaveSuccess);
        }

        /// <summary>
        /// Publishes the unit and discards the status tuple that `PublishAndSetMessage` returns.
        /// </summary>
        public void PublishedUnit(int a_id)
        {
            PublishAndSetMessage(a_id);
        }

        /// <summary>
        /// Publishes the unit under a new transaction. Any exception from the lookup, the publish
        /// or the commit is caught and turned into `(false, UnitPublishError)`.
        /// </summary>
        public Tuple<bool, string> PublishAndSetMessage(int a_id)
        {
            try
            {
                BaseServiceLayer.TraceInformation();

                using (ITransaction tx = DataContext.Current().BeginTransaction())
                {
                    Unit unitToPublish = DataContext.Current().GetById<Unit>(a_id);
                    if (unitToPublish != null)
                    {
                        // An already published unit returns `UnitAlreadyPublished` from inside the
                        // `using` block, so `Commit` is not reached.
                        if (unitToPublish.Published)
                        {
                            return new Tuple<bool, string>(false, Resources.PolishResources.UnitAlreadyPublished);
                        }

                        unitToPublish.Publish();
                    }

                    tx.Commit();
                }

                return new Tuple<bool, string>(true, Resources.PolishResources.UnitPublishSuccess);
            }
            catch (Exception)
            {
                // The exception itself is discarded; only the resource message reaches the caller.
                return new Tuple<bool, string>(false, Resources.PolishResources.UnitPublishError);
            }
        }

        /// <summary>
        /// Reports whether the unit is published. A published unit also raises `DeletePublishError`
        /// as a side effect, and that happens even when the call comes from the merge checks.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool IsPublish(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            // The result of `GetById` is dereferenced directly here, so this method expects the id
            // to exist.
            if(!DataContext.Current().GetById<Unit>(a_id).Published)
            {
                return false;
            }
            else
            {
                Hierarchy.DomainModel.DomainEvents.DeletePublishError.Raise();
                return true;
            }
        }

        /// <summary>
        /// A unit counts as merged when `MasterUnitAfterMerge` is non-zero. In that case
        /// `DeleteMergedError` is raised and the method returns true.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool IsMerged(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            if(DataContext.Current().GetById<Unit>(a_id).MasterUnitAfterMerge == 0)
            {
                return false;
            }
            else
            {
                Hierarchy.DomainModel.DomainEvents.DeleteMergedError.Raise();

                return true;
            }
        }

        /// <summary>
        /// Deletes the unit under a new transaction and raises `ActionSuccess`; a missing id raises
        /// `RemoveError`.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool RemoveUnit(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().BeginTransaction())
            {
                Unit unitToRemove = DataContext.Current().GetById<Unit>(a_id);
                if (unitToRemove != null)
                {
                    DataContext.Current().Delete(unitToRemove);
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.RemoveError.Raise();
                }

                // The commit and the `true` result do not depend on whether a unit was found; the
                // outcome is signalled only through the raised event.
                tx.Commit();
                return true;
            }
        }

        /// <summary>
        /// Applies new field values and a new type to an existing unit and returns its refreshed
        /// DTO, or returns null.
        /// </summary>
        public UnitDT UpdateUnit(int? a_id, string a_name, string a_description, string a_ident, string a_ident_second, string a_city, string a_street, string a_street_no, string a_zip_code, Guid? a_type)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().BeginTransaction())
            {
                Unit unit = DataContext.Current().GetById<Unit>(a_id);
                UnitType typeOfUnitTo = DataContext.Current().GetById<UnitType>(a_type);

                // The commit happens only when the unit and the type both exist and `unit.Update`
                // reports success; every other path returns null without committing.
                if (unit != null && typeOfUnitTo != null)
                {
                    if (unit.Update(a_name, a_description, a_ident, a_ident_second, typeOfUnitTo, a_city, a_street, a_street_no, a_zip_code))
                    {
                        tx.Commit();

                        return new UnitDT(unit);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Records the master unit on a merged unit through `unit.Update(int)`, then writes a
        /// history entry against the master unit. It runs under `ContinueTransaction` so that it
        /// joins the merge transaction.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public UnitDT UpdateUnitsMasterUnit(int a_id, int a_merge_to_id)
        {
            BaseServiceLayer.TraceInformation();

            using (ITransaction tx = DataContext.Current().ContinueTransaction())
            {
                Unit unit = DataContext.Current().GetById<Unit>(a_id);

                // A missing unit, or an update that returns false, goes to the else branch, which
                // returns null.
                if(unit != null && unit.Update(a_merge_to_id))
                {
                    // -1 is the user id recorded when there is no current `UserInfo` or it has no
                    // account.
                    var userId = -1;
                    var user = AuthorizationProviderFactory.CurrentUser as UserInfo;
                    if(user != null && user.AccountInfo != null)
                    {
                        userId = user.AccountInfo.Id;
                    }

                    // The history entry is stored under the master's id, with a message formatted
                    // with the id of the unit that was merged into it.
                    HisotryService.SaveHistoryItem(userId, a_merge_to_id, typeof(Unit).ToString(), string.Format(Resources.PolishResources.UnitMergedToThisUnit, a_id));
                    
                    return new UnitDT(unit);
                }
                else
                {
                    tx.Commit();

                    return null;
                }
            }
        }

        /// <summary>
        /// Returns only the flag from the nullable-int overload of `ValidateUnitIDAndGetMessage`.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool ValidateUnitID(int? a_id, out int a_out_id)
        {
            return ValidateUnitIDAndGetMessage(a_id, out a_out_id).Item1;
        }

        /// <summary>
        /// Rejects a missing id with `UnitHasEmptyPrimaryId`; any value that is present, including
        /// 0 or a negative number, is accepted and copied to `a_out_id`.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> ValidateUnitIDAndGetMessage(int? a_id, out int a_out_id)
        {
            // The out value starts at -1, so every failure path leaves it at -1.
            a_out_id = -1;

            if(!a_id.HasValue)
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.UnitHasEmptyPrimaryId);
            }

            a_out_id = a_id.Value;

            return new Tuple<bool, string>(true, Resources.PolishResources.UnitSaveSuccess);
        }

        /// <summary>
        /// Parses a master unit id from text for merging; the success message is
        /// `UnitMergeSuccess`.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> ValidateUnitIDAndGetMessage(string a_str_id, out int a_out_id)
        {
            a_out_id = -1;

            if (string.IsNullOrEmpty(a_str_id))
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.UnitHasEmptyPrimaryId);
            }

            // `TryParse` writes 0 on failure, so the value is reset to -1 to mark the failure.
            if (!int.TryParse(a_str_id, out a_out_id))
            {
                a_out_id = -1;
            }

            // -1 doubles as the failure marker, so the input "-1" is also rejected with
            // `UnableToParseMasterUnitID`, while "0" is accepted.
            if (a_out_id == -1)
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.UnableToParseMasterUnitID);
            }

            return new Tuple<bool, string>(true, Resources.PolishResources.UnitMergeSuccess);
        }

        /// <summary>
        /// Returns only the flag from the string overload of `ValidateUnitIDAndGetMessage`.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool ValidateUnitID(string a_str_id, out int a_out_id)
        {
            return ValidateUnitIDAndGetMessage(a_str_id, out a_out_id).Item1;
        }

        /// <summary>
        /// Moves every profile link of the old unit to the new unit under `ContinueTransaction`. It
        /// returns false without committing when the new unit does not exist. When the old unit has
        /// no links, it commits nothing and returns true.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool UpdateProfileToUnit(int a_OldUnit, int a_NewUnit)
        {
            BaseServiceLayer.TraceInformation();

            // The links are read before the transaction is opened.
            IEnumerable<Profile2Unit> unitList = this.m_profile2UnitRep.FindByParameters(a_OldUnit);

            using (ITransaction tx = DataContext.Current().ContinueTransaction())
            {
                foreach (Profile2Unit item in unitList)
                {
                    // The new unit is looked up again for each link; `ActionSuccess` is raised
                    // once per moved link.
                    Unit unit = DataContext.Current().GetById<Unit>(a_NewUnit);

                    if (unit != null)
                    {
                        item.SetUnit(unit);
                        DomainEvents.ActionSuccess.Raise();
                    }
                    else
                    {
                        // The early return skips `Commit`, including for any links already
                        // reassigned in earlier iterations.
                        return false;
                    }
                }

                tx.Commit();

                return true;
            }
        }

        /// <summary>
        /// Merges one unit into another after checks: the unit being merged must be published, the
        /// target must be published, and the two units must share no hierarchy. Each failure
        /// returns its own message; a shared hierarchy returns the hierarchy names.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> MergeUnitsAndGetMessage(int unit_to_merge_id, int unit_to_merge_to_id)
        {
            // Both published checks go through `IsPublish`, which raises `DeletePublishError`
            // whenever the answer is true.
            if (UnitServices.IsPublish(unit_to_merge_id))
            {
                if (UnitServices.IsPublish(unit_to_merge_to_id))
                {
                    var colCommon = UnitRelationServices.GetCommonHierarchiesForUnits(unit_to_merge_id, unit_to_merge_to_id);
                    // A non-empty collection of common hierarchies blocks the merge, and the names
                    // are listed in the message.
                    if(colCommon.Count == 0)
                    {
                        return ContinueMerging(unit_to_merge_id, unit_to_merge_to_id);
                    }
                    else
                    {
                        var message = GenerateErrorMessage(colCommon);
                        return new Tuple<bool, string>(false, message);
                    }
                }
                else
                {
                    return new Tuple<bool, string>(false, Resources.PolishResources.MasterUnitIsNotPublished);
                }
            }
            else
            {
                return new Tuple<bool, string>(false, Resources.PolishResources.SlaveUnitIsNotPublished);
            }
        }

        /// <summary>
        /// Joins the hierarchy names with ", " and cuts the trailing separator: for the names A and
        /// B, the builder holds "A, B, " (6 characters), and the first 4 are returned, giving "A,
        /// B". An empty collection gives "".
        /// </summary>
        private string GenerateErrorMessage(System.Collections.ObjectModel.Collection<HierarchyDT> colCommon)
        {
            StringBuilder message = new StringBuilder();
            foreach(var hierarchy in colCommon)
            {
                message.Append(hierarchy.Name);
                message.Append(", ");
            }

            if (message.Length > 2)
            {
                return message.ToString(0, (message.Length - 2));
            }

            return message.ToString();
        }

        /// <summary>
        /// Performs the merge steps in order under a transaction opened here: move profile links,
        /// rewrite master relations, rewrite slave relations, deactivate and unpublish the merged
        /// unit, then set its master. The result is committed only when every step succeeded.
        /// </summary>
        private Tuple<bool, string> ContinueMerging(int unit_to_merge_id, int unit_to_merge_to_id)
        {
            // The services called below use `ContinueTransaction`, and the final decision goes
            // through `ActiveTransaction`, so this call has to come before them.
            DataContext.Current().BeginTransaction();

            var resultPTU = UnitServices.UpdateProfileToUnit(unit_to_merge_id, unit_to_merge_to_id);
            var resultHU = UnitRelationServices.UpdateMasterField(unit_to_merge_id, unit_to_merge_to_id);
            var resultHU2 = UnitRelationServices.UpdateSlaverField(unit_to_merge_id, unit_to_merge_to_id);

            // These steps run even when an earlier step returned false; their results are checked
            // only in the combined test below.
            UnitServices.DeactivatedUnit(unit_to_merge_id);
            UnitServices.UnPublishUnit(unit_to_merge_id);
            var unitDT = UnitServices.UpdateUnitsMasterUnit(unit_to_merge_id, unit_to_merge_to_id);

            // `&` evaluates each flag, and a null DTO from `UpdateUnitsMasterUnit` also counts as
            // failure. Any failure rolls back the transaction and returns
            // `UnitMergeErrorUnableToGetUnitDataEvent`.
            if (resultPTU & resultHU & resultHU2 && unitDT != null)
            {
                DataContext.Current().ActiveTransaction.Commit();
                return new Tuple<bool, string>(true, Resources.PolishResources.UnitMergeSuccess);
            }
            else
            {
                DataContext.Current().ActiveTransaction.Rollback();
                return new Tuple<bool, string>(false, Resources.PolishResources.UnitMergeErrorUnableToGetUnitDataEvent);
            }
        }

        /// <summary>
        /// Runs the merge and discards the status tuple.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public void MergeUnits(int unit_to_merge_id, int unit_to_merge_to_id)
        {
            MergeUnitsAndGetMessage(unit_to_merge_id, unit_to_merge_to_id);
        }

        /// <summary>
        /// Unattributed variant of `GetUnitById` for service callers; it shares the same lookup.
        /// </summary>
        public UnitDT GetUnitById_WCF(int a_id)
        {
            return UnitServicesImpl.GetUnitById_INT(a_id);
        }

        /// <summary>
        /// Loads the unit and wraps it as a DTO, raising `SearchError` and returning null when the
        /// id is not found.
        /// </summary>
        private static UnitDT GetUnitById_INT(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            Unit unit = DataContext.Current().GetById<Unit>(a_id);
            if (unit == null)
            {
                DomainEvents.SearchError.Raise();
                return null;
            }
            return new UnitDT(unit);
        }

        /// <summary>
        /// Same lookup as `GetUnitById_INT`, but it returns the entity without wrapping it.
        /// </summary>
        private static Unit GetUnitNotDTById_INT(int a_id)
        {
            BaseServiceLayer.TraceInformation();

            Unit unit = DataContext.Current().GetById<Unit>(a_id);
            if (unit == null)
            {
                DomainEvents.SearchError.Raise();
                return null;
            }
            return unit;
        }

        /// <summary>
        /// Collects the units changed since the given time and turns each one into a syndication
        /// item inside a continued transaction.
        /// </summary>
        public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
        {
            List<SyndicationItem> syndicationList = new List<SyndicationItem>();

            using (DataContext.Current().ContinueTransaction())
            {
                // `GetModifiedIds` maps each changed unit id to a value that is passed as the
                // first argument of `GetSyndicationItem`, the slot where other calls in this class
                // pass an `Operation`. The keys drive the batch load.
                var ids = GetModifiedIds(VersionService.GetModifiedObjects<UnitVersion>(a_dateTime));
                foreach (UnitDT unitDt in DataContext.Current().GetByIds<Unit>(ids.Keys).Select(a_unit => new UnitDT(a_unit)))
                {
                    // The lookup by `unitDt.Id` expects each loaded unit's id to be one of the
                    // keys fetched above.
                    var syndicationItem = GetSyndicationItem(ids[unitDt.Id], typeof(Unit), unitDt);
                    syndicationList.Add(syndicationItem);
                }

                return syndicationList;
            }
        }

        /// <summary>
        /// Reads a `UnitDT` from the XML content and applies it according to the operation; the
        /// items returned are syndication items the caller must process first, or an empty
        /// sequence.
        /// </summary>
        public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, History.DomainModel.Operation a_operation)
        {
            UnitDT unit = a_content.ReadContent<UnitDT>();
            return SaveVersion(unit, a_operation);
        }

        /// <summary>
        /// Passes every filter on to the `IUnit` repository and materialises the results as a list
        /// of DTOs, so the count in `a_totalCount` comes from the repository and not from the list.
        /// </summary>
        private IEnumerable<UnitDT> Find(
            int? a_excludedID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId, 
            string a_city, string a_street, Guid? a_type, bool? a_active, bool? a_publish,
            int? a_notHierarchyId, bool? a_isInHierarchy,
            int? a_accountId, int[] a_filterByApps, int? a_start, int? a_record, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            return this.m_UnitRepository.FindByParameters(
                a_excludedID, 
                a_name, 
                a_primaryId, 
                a_secondaryId, 
                a_uniqueId, 
                a_city, 
                a_street, 
                a_type, 
                a_active, 
                a_publish, 
                a_notHierarchyId, 
                a_isInHierarchy,
                a_accountId, 
                a_filterByApps, 
                a_start, 
                a_record, 
                a_strSortBy, 
                a_bAscending, 
                out a_totalCount).Select(x => new UnitDT(x)).ToList();
        }

        /// <summary>
        /// Lists every unit through `m_repository` and materialises them with `ToList`.
        /// </summary>
        private IEnumerable<Unit> FindAll(out int a_totalCount)
        {
            return this.m_repository.FindByParameters(out a_totalCount).ToList();
        }

        /// <summary>
        /// Master/slave search through `m_repository.FindSlavesByParameters`, materialised as a
        /// list of DTOs.
        /// </summary>
        private IEnumerable<UnitDT> FindSlaves(
         int? a_masterID, string a_name, string a_primaryId, string a_secondaryId, Guid? a_uniqueId,
         string a_city, string a_street, Guid? a_type, bool? a_active, bool? a_publish,
         int? a_notHierarchyId, bool? a_isInHierarchy,
         int? a_start, int? a_record, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            return this.m_repository.FindSlavesByParameters(
                a_masterID,
                a_name,
                a_primaryId,
                a_secondaryId,
                a_uniqueId,
                a_city,
                a_street,
                a_type,
                a_active,
                a_publish,
                a_notHierarchyId,
                a_isInHierarchy,
                a_start,
                a_record,
                a_strSortBy,
                a_bAscending,
                out a_totalCount)
                .Select(x => new UnitDT(x))
                .ToList();
        }

        /// <summary>
        /// Returns true when the string parses as a Guid and false on a `FormatException`;
        /// `GetValidationStatus` relies on this meaning.
        /// </summary>
        private static bool NotGuid(string a_typeGuid)
        {
            try
            {
                new System.Guid(a_typeGuid);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies an incoming version onto the unit, but only when its unit type already exists
        /// locally. Otherwise the unit is left untouched, and a single Added item for the type is
        /// returned so that the type can be imported first.
        /// </summary>
        private static List<SyndicationItem> ImportVersionData(Unit a_unit, UnitDT a_unitDt)
        {
            var returnValue = new List<SyndicationItem>();

            // `a_unitDt.UnitType` and `a_unitDt.Address` are dereferenced without checks, so the
            // incoming DTO is expected to carry both.
            var typeOfUnit = DataContext.Current().GetById<UnitType>(a_unitDt.UnitType.Id);
            if (typeOfUnit == null)
            {
                IUnitTypeServices unitTypeServices = RentaRel.Framework.ObjectBuilder.GetInstance<IUnitTypeServices>();
                returnValue.Add(unitTypeServices.GetSyndicationItem(History.DomainModel.Operation.Added, typeof(UnitType), a_unitDt.UnitType));
                return returnValue;
            }

            // Editable fields are copied through the same `Update` method used by `UpdateUnit`.
            a_unit.Update(a_unitDt.Name, a_unitDt.Description, a_unitDt.PrimaryId, a_unitDt.SecondaryId,
                              typeOfUnit, a_unitDt.Address.City, a_unitDt.Address.Street, a_unitDt.Address.StreetNo,
                              a_unitDt.Address.ZipCode);
            // Identity and state fields (id, unique id, active, published, master after merge) are
            // copied separately, so an inserted unit keeps the id it has at the source.
            a_unit.UpdateImportedConstData(a_unitDt.Id, a_unitDt.UniqueId, a_unitDt.Active, a_unitDt.Published, a_unitDt.MasterUnitAfterMerge);

            return returnValue;
        }

        /// <summary>
        /// Applies one incoming unit version. Added and Modified either import the unit or return
        /// the prerequisite items it needs. Deleted removes the unit only when it has no
        /// sub-hierarchies and no subordinates; any other operation value returns an empty list.
        /// </summary>
        private IEnumerable<SyndicationItem> SaveVersion(UnitDT a_unitDt, History.DomainModel.Operation a_operation)
        {
            var returnValue = new List<SyndicationItem>();

            // Versions must carry an already assigned id; an id of 0 or less throws before any
            // data access.
            if (a_unitDt.Id <= 0)
            {
                throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
            }

            // Added and Modified share one path, so an Added version whose id already exists
            // locally updates that unit instead of inserting a new one.
            switch (a_operation)
            {
                case History.DomainModel.Operation.Added:
                case History.DomainModel.Operation.Modified:
                    {
                        using (ITransaction tx = DataContext.Current().BeginTransaction())
                        {
                            bool isInsert = false;
                            Unit unit = DataContext.Current().GetById<Unit>(a_unitDt.Id);
                            if (unit == null)
                            {
                                unit = new Unit();
                                isInsert = true;
                            }

                            returnValue = ImportVersionData(unit, a_unitDt).ToList();
                            // When the unit type was missing, the type's item is returned right
                            // away; the transaction is not committed and the unit is neither
                            // inserted nor submitted.
                            if (returnValue.Count() > 0)
                            {
                                return returnValue;
                            }

                            // A unit created here is inserted; a unit that was loaded is saved
                            // with `SubmitChanges`.
                            if (isInsert)
                            {
                                DataContext.Current().Insert(unit);
                            }
                            else
                            {
                                DataContext.Current().SubmitChanges();

                            }

                            tx.Commit();
                            return new List<SyndicationItem>().AsEnumerable<SyndicationItem>();
                        }
                    }
                // The Deleted branch opens no transaction of its own.
                case History.DomainModel.Operation.Deleted:
                    {
                        var unit = DataContext.Current().GetById<Unit>(a_unitDt.Id);
                        // A unit with relations is not deleted. Instead, a Deleted item is
                        // returned for each sub-hierarchy relation and each subordinate relation,
                        // so those can be removed first and the unit's deletion replayed
                        // afterwards.
                        if (unit != null && unit.Subhierarchies.Count == 0 && unit.Subordinates.Count == 0)
                        {
                            DataContext.Current().Delete(unit);
                        }
                        else if (unit != null)
                        {
                            // Each sub-hierarchy is described by its relation id, hierarchy id,
                            // slave id and master id in a `HierarchyRelationDT`.
                            foreach (var subhierarchy in unit.Subhierarchies)
                            {
                                var hierDT = new HierarchyRelationDT(
                                    subhierarchy.Id, subhierarchy.Hierarchy.Id, subhierarchy.Slave.Id, subhierarchy.Master.Id);
                                returnValue.Add(GetSyndicationItem(History.DomainModel.Operation.Deleted, typeof(HierarchyRelation<Unit>), hierDT));
                            }
                            // Each subordinate is cast to `UnitRelation`; an element of any other
                            // type would make the cast throw.
                            foreach (var subordinate in unit.Subordinates)
                            {
                                returnValue.Add(GetSyndicationItem(History.DomainModel.Operation.Deleted, typeof(UnitRelation), new UnitRelationDT((UnitRelation)subordinate)));
                            }
                        }

                        break;
                    }
            }

            return returnValue;
        }
    }
}
