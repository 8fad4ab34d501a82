/*
 * Provides a generic service layer for hierarchies of elements, on top of repositories and the
 * ambient DataContext. Read methods load `TV` hierarchies or `T` elements and map them to DTOs
 * through HierarchyDTFactory. Write methods share one pattern: open a transaction, load the
 * entities by id, call a domain method, and commit only on the success path. Validation methods
 * return a bool with a resource message so callers can both decide and display, and the bool-only
 * variants delegate to them. Subclasses supply the creation, removal, item lookup and
 * version-processing operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Text;
using DataTableConverter;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using Hierarchy.ServiceLayer.Utils;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Identity.Provider.ServiceLayer.Hierarchy.Resources;

namespace Hierarchy.ServiceLayer.Impl
{
    /// <summary>
    /// `T` is the element type stored in a hierarchy and `TV` is the concrete hierarchy entity.
    /// Every lookup by hierarchy id goes through `TV`, and every lookup by item id goes through
    /// `T`, so a subclass fixes both to one matching pair.
    /// </summary>
    public abstract class HierarchyServiceImpl<T, TV> : BaseServiceLayer, IHierarchyServices<T>, History.ServiceLayer.Versions.IVersionProvider
        where T : HierarchyElement<T>
        where TV : Hierarchy.DomainModel.Hierarchy<T>
    {
        #region Constructors

        /// <summary>
        /// The three repositories are stored once here and never reassigned, because their setters
        /// and the field are private.
        /// </summary>
        protected HierarchyServiceImpl(IHierarchyRepository a_hierarchy, IRelationRepository a_relation, IUnitHierarchyRepository a_unitRelation)
        {
            HierarchyRepository = a_hierarchy;
            RelationRepository = a_relation;
            m_unitRelation = a_unitRelation;
        }

        #endregion

        #region Implementation of IHierarchyServices<T>
        /// <summary>
        /// Subclasses decide how removal works; RemoveHierarchyValidation gives the rule the shown
        /// code applies before removal (the hierarchy must exist and must not be published).
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public abstract bool RemoveHierarchy(int a_id);

        /// <summary>
        /// When two PrincipalPermission demands are stacked, they are combined so that a caller in
        /// either role passes; methods with only VIP_HUNT_EDT are limited to that role.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public abstract HierarchyItemDT GetHierarchyItem(int a_id, int a_item);

        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public abstract HierarchyDT CreateNewHierarchy(string a_name);

        /// <summary>
        /// Subclasses implement this to turn a versioned XML payload and an operation into
        /// syndication items, as required by IVersionProvider.
        /// </summary>
        public abstract IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, History.DomainModel.Operation a_operation);

        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public abstract IEnumerable<HierarchyRelationDT> GetAllSubhierarachyForHierarchy(int a_hierarchyId);

        /// <summary>
        /// Converts an already built DTO sequence into a DataTable, doing no repository access of
        /// its own.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public DataTable GetDataTableHierarchies(IEnumerable<HierarchyDT> a_hierarchyUnitRelationCollection)
        {
            TraceInformation();
            
            // Any null-handling or empty-sequence behaviour comes from DataTableConverter, not
            // from this method.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_hierarchyUnitRelationCollection);
        }

        /// <summary>
        /// Despite the name, this overload takes no id. It calls the same parameterless
        /// FindByParameters as GetAllHierarchies and returns every hierarchy along with the total
        /// count.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IList<HierarchyDT> GetHierarchyById(out int a_totalCount)
        {
            TraceInformation();

            // ToList materialises the mapping immediately, so DTOs are built while the current
            // DataContext is still available, not when the caller enumerates.
            return HierarchyRepository.FindByParameters<TV>(out a_totalCount).Select(x => HierarchyDTFactory.Create<T>(x)).ToList();
        }
        /// <summary>
        /// Passes filtering, paging and sorting straight to the repository; null arguments are
        /// handed through unchanged, and the repository decides what they mean.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public virtual IEnumerable<HierarchyDT> GetHierarchiesByParameters(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            TraceInformation();

            return HierarchyRepository.FindByParameters<TV>(a_name, a_published, a_activated, a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount)
                                        .Select(x => HierarchyDTFactory.Create<T>(x))
                                        .ToList();
        }
        /// <summary>
        /// Same as GetHierarchiesByParameters, but also passes `a_withoutList` and `a_withList` to
        /// the repository to exclude or require particular entries.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public virtual IEnumerable<HierarchyDT> GetHierarchiesByParametersWithRestrictions(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records,
                                                                                   string a_strSortBy, bool? a_bAscending, out int a_totalCount, ICollection a_withoutList, ICollection a_withList)
        {
            TraceInformation();

            // `a_totalCount` is filled by the repository and may be larger than the number of DTOs
            // returned when `a_start`/`a_records` page the result.
            return HierarchyRepository.FindByParameters<TV>(a_name, a_published, a_activated, a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount, a_withoutList, a_withList)
                                        .Select(x => HierarchyDTFactory.Create<T>(x))
                                        .ToList();
        }

        /// <summary>
        /// Returns null instead of throwing when no `TV` has the given id.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public HierarchyDT GetHierarchyById(int a_id)
        {
            TraceInformation();

            // Loads directly from DataContext instead of HierarchyRepository, typed as `TV` so
            // only hierarchies of this service's kind are found.
            TV hierarchy = DataContext.Current().GetById<TV>(a_id);

            return hierarchy == null ? null : HierarchyDTFactory.Create<T>(hierarchy);
        }

        /// <summary>
        /// Returns every hierarchy of type `TV`, mapped to DTOs, with the repository's total count
        /// in `a_totalCount`.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IEnumerable<HierarchyDT> GetAllHierarchies(out int a_totalCount)
        {
            TraceInformation();
            
            return HierarchyRepository.FindByParameters<TV>(out a_totalCount)
                                      .Select(x => HierarchyDTFactory.Create<T>(x))
                                      .ToList();
        }

        /// <summary>
        /// Bool-only form of GetValidationStatusWithMessage; it carries no role attribute itself,
        /// but the method it calls demands the same roles.
        /// </summary>
        public bool IsValidName(int? a_id, string a_name)
        {
            var result = GetValidationStatusWithMessage(a_id, a_name);

            return result.Item1;
        }

        /// <summary>
        /// Checks a hierarchy name for create or rename: `a_id` is the hierarchy being edited, or
        /// null for a new one. The success message is returned even though nothing is saved here.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> GetValidationStatusWithMessage(int? a_id, string a_name)
        {
            TraceInformation();

            // Null and empty strings both fail; a whitespace-only name passes this check and goes
            // on to the duplicate lookup.
            if (string.IsNullOrEmpty(a_name))
            {
                return new Tuple<bool, string> (false, PolishResources.HierarchyEmptyName);
            }

            // Looks up an existing hierarchy of type `TV` with the same name, so names must be
            // unique only within this hierarchy type.
            var hierarchy = HierarchyRepository.FindByName<TV>(a_name);

            // A name is taken only if it belongs to a different hierarchy. For example, editing id
            // 5 and keeping the name owned by 5 gives 5 != 5, which is false, so the name is
            // valid. A new hierarchy with `a_id` null and an existing name gives Id != null, which
            // is true, so the name is rejected.
            if (hierarchy != null && hierarchy.Id != a_id)
            {
                return new Tuple<bool, string>(false, PolishResources.HierarchyNameExist);
            }

            return new Tuple<bool, string>(true, PolishResources.HierarchySaveSuccess);
        }

        /// <summary>
        /// Bool-only form of RemoveHierarchyValidation, so callers can check removability without
        /// the message.
        /// </summary>
        public bool IsValidRemoveHierarchy(int a_id)
        {
            var result = RemoveHierarchyValidation(a_id);

            return result.Item1;
        }

        /// <summary>
        /// Allows removal only for an existing hierarchy that is not published, and returns the
        /// matching resource message.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> RemoveHierarchyValidation(int a_id)
        {
            TraceInformation();

            var hierarchy = DataContext.Current().GetById<TV>(a_id);

            // A missing id and a published hierarchy give the same error, so the caller cannot
            // tell the two cases apart from the result.
            if (hierarchy == null || hierarchy.Published)
            {
                return new Tuple<bool, string>(false, PolishResources.HierarchyRemoveError);
            }

            return new Tuple<bool, string>(true, PolishResources.HierarchyRemoveSuccess);
        }
        /// <summary>
        /// An element may be removed from hierarchy `a_id` only when it exists and has no
        /// subordinates within that same hierarchy; subordinates in other hierarchies do not block
        /// it.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool IsValidRemoveItemFromHierarchy(int a_id, int a_removeItemId)
        {
            TraceInformation();

            var item = DataContext.Current().GetById<T>(a_removeItemId);

            // Example: item 9 with two subordinate relations, one in hierarchy 3 and one in
            // hierarchy 8. For `a_id` 3 the count is 1, so the result is false. For `a_id` 4 the
            // count is 0, so the result is true.
            if (item == null || item.Subordinates.Count(x => x.Hierarchy.Id == a_id) > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the relations where the object is the slave and maps each relation's hierarchy to
        /// a DTO. An object appearing in a hierarchy through several relations yields that
        /// hierarchy once per relation.
        /// </summary>
        public IEnumerable<HierarchyDT> GetHierarchiesWithObject(int a_nObjectId)
        {
            return RelationRepository.FindSlaveByParameters<Relation<T>>(a_nObjectId).Select(x => HierarchyDTFactory.Create(x.Hierarchy)).ToList();
        }

        /// <summary>
        /// Builds the path of ids from the root down to the selected tree item. The tree item id is
        /// parsed by TreeUtils.GetId and the path is built by GetSelectionPath.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public virtual String GetHierarchySelectionPath(int a_id, String a_treeItemId)
        {
            // GetSelectionPath ends every segment with '|', so the final separator is trimmed off
            // here, leaving the ids joined by '|'.
            return GetSelectionPath<Relation<T>>(a_id, TreeUtils.GetId(a_treeItemId)).ToString().TrimEnd('|');
        }

        /// <summary>
        /// Adding a subhierarchy and moving one run the same code, because ChangeSubhierarchy just
        /// sets the slave hierarchy's superior.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public virtual HierarchyDT AddNewSubHierarchyToHierarchy(int a_id, int? a_masterItemId, int a_slaveHierarchyId)
        {
            return ChangeSubhierarchy(a_id, a_masterItemId, a_slaveHierarchyId);
        }

        /// <summary>
        /// Moves a subhierarchy under a different master item, or to the top level when
        /// `a_newMasterItemId` is null.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public virtual HierarchyDT ChangeSubhierarachyInHierarchy(int a_id, int? a_newMasterItemId, int a_slaveHierarchyId)
        {
            return ChangeSubhierarchy(a_id, a_newMasterItemId, a_slaveHierarchyId);
        }

        /// <summary>
        /// Detaches hierarchy `a_removedHierarchyId` from hierarchy `a_id`; the change is committed
        /// only when both exist and Detach reports true.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public virtual bool RemoveSubhierarchyFromHierarchy(int a_id, int a_removedHierarchyId)
        {
            // On every false path the using block ends without Commit, so the transaction is
            // disposed uncommitted.
            using (ITransaction transaction = DataContext.Current().BeginTransaction())
            {
                TV hierarchyElement = DataContext.Current().GetById<TV>(a_id);
                TV subhierarchy = DataContext.Current().GetById<TV>(a_removedHierarchyId);

                if (hierarchyElement != null && subhierarchy != null)
                {
                    // The receiver is the subhierarchy and the argument is the parent, which is
                    // the reverse of the parameter order.
                    if (subhierarchy.Detach(hierarchyElement))
                    {
                        transaction.Commit();
                        return true;
                    }
                }

                // Reached when either id is missing or Detach returns false.
                return false;
            }
        }

        /// <summary>
        /// Passes the hierarchy id and the list of hierarchies to the unit-hierarchy repository and
        /// wraps each UnitRelation in a DTO.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IEnumerable<UnitRelationDT> GetUnitsForMarkHierarchy(int a_hierarchyId, ArrayList a_arrHierarchies)
        {
            return m_unitRelation.GetUnitsForMarkHierarchies<UnitRelation>(a_hierarchyId, a_arrHierarchies).Select(x => new UnitRelationDT(x)).ToList();
        }

        /// <summary>
        /// Adding an element and moving an element both go through ChangeElementInHierarchy, and
        /// both return null when nothing could be changed.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public HierarchyDT AddNewItemToHierarchy(int a_id, int? a_masterItemId, int a_slaveItemId)
        {
            return ChangeElementInHierarchy(a_id, a_masterItemId, a_slaveItemId);
        }

        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public HierarchyDT ChangeItemInHierarchy(int a_id, int? a_newMasterItemId, int a_slaveItemId)
        {
            return ChangeElementInHierarchy(a_id, a_newMasterItemId, a_slaveItemId);
        }

        /// <summary>
        /// Removes element `a_removedItemId` from hierarchy `a_id`, returning the domain Detach
        /// result and committing only when it is true.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool RemoveItemFromHierarchy(int a_id, int a_removedItemId)
        {
            using (ITransaction transaction = DataContext.Current().BeginTransaction())
            {
                TV hierarchyElement = DataContext.Current().GetById<TV>(a_id);
                T item = DataContext.Current().GetById<T>(a_removedItemId);

                if (hierarchyElement != null && item != null)
                {
                    // Detach decides whether removal is allowed, so the result can be false even
                    // when both entities exist.
                    var remove = item.Detach(hierarchyElement);
                    if (remove)
                    {
                        transaction.Commit();
                    }

                    return remove;
                }

                return false;
            }
        }

        #endregion

        #region Public methods


        /// <summary>
        /// Fire-and-forget form of ActivateAndGetMessage; the outcome and message are discarded.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public void ActivatedHierarchy(int a_id)
        {
            ActivateAndGetMessage(a_id);
        }

        /// <summary>
        /// Activates the hierarchy inside a transaction and reports the result as a resource
        /// message instead of throwing.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> ActivateAndGetMessage(int a_id)
        {
            // The role demand is checked at method entry, before this try, so a missing role still
            // propagates as an exception; only failures in the body turn into the error tuple.
            try
            {
                TraceInformation();
                using (ITransaction transaction = DataContext.Current().BeginTransaction())
                {
                    var hierarchy = DataContext.Current().GetById<TV>(a_id);
                    if (hierarchy != null)
                    {
                        hierarchy.Activate();
                        transaction.Commit();
                        return new Tuple<bool, string>(true, PolishResources.ActivateHierarchySuccess);
                    }
                    // No hierarchy with this id gives the same error message as a failure thrown
                    // by Activate or Commit.
                    return new Tuple<bool, string>(false, PolishResources.ActivateHierarchyError);
                }
            }
            catch (Exception)
            {
                // Swallows every exception, including failures from Commit; the transaction is
                // disposed by the using block as the exception leaves it.
                return new Tuple<bool, string>(false, PolishResources.ActivateHierarchyError);
            }
        }

        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public void DeactivatedHierarchy(int a_id)
        {
            DeactivateHierarchyAndGetMessage(a_id);
        }

        /// <summary>
        /// Deactivates the hierarchy inside a transaction and converts exceptions into the error
        /// tuple.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> DeactivateHierarchyAndGetMessage(int a_id)
        {
            try
            {
                TraceInformation();
                using (ITransaction transaction = DataContext.Current().BeginTransaction())
                {
                    var hierarchy = DataContext.Current().GetById<TV>(a_id);
                    if (hierarchy != null)
                    {
                        hierarchy.Deactivate();
                        transaction.Commit();
                    }
                }
                // The success tuple is returned whenever no exception escapes, including when no
                // hierarchy has the given id and nothing was deactivated.
                return new Tuple<bool, string>(true, PolishResources.HierarchyDeactivateSuccess);
            }
            catch (Exception)
            {
                return new Tuple<bool, string>(false, PolishResources.HierarchyDeactivateError);
            }
        }

        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public void PublishedHierarchy(int a_id)
        {
            PublishAndGetMessage(a_id);
        }

        /// <summary>
        /// Publishes the hierarchy with the same pattern as ActivateAndGetMessage: commit and
        /// success message when found, error message when missing or when anything throws.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Tuple<bool, string> PublishAndGetMessage(int a_id)
        {
            try
            {
                TraceInformation();
                using (ITransaction transaction = DataContext.Current().BeginTransaction())
                {
                    var hierarchy = DataContext.Current().GetById<TV>(a_id);
                    if (hierarchy != null)
                    {
                        hierarchy.Publish();
                        transaction.Commit();
                        return new Tuple<bool, string>(true, PolishResources.HPPublishSucceed);
                    }
                    return new Tuple<bool, string>(false, PolishResources.OnPublishErrorEvent);
                }

            }
            catch (Exception)
            {
                return new Tuple<bool, string>(false, PolishResources.OnPublishErrorEvent);
            }
        }

        /// <summary>
        /// Returns the updated DTO, or null when the hierarchy is missing or any step throws, so
        /// callers cannot tell these cases apart. The name is passed to Rename without calling
        /// GetValidationStatusWithMessage.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public HierarchyDT UpdateHierarchy(int a_id, String a_name)
        {
            try
            {
                TraceInformation();
                using (ITransaction transaction = DataContext.Current().BeginTransaction())
                {
                    var hierarchy = DataContext.Current().GetById<TV>(a_id);
                    if (hierarchy != null)
                    {
                        // Rename runs on the loaded entity before Commit, so its change is saved
                        // only when Commit succeeds.
                        hierarchy.Rename(a_name);
                        transaction.Commit();
                        return HierarchyDTFactory.Create<T>(hierarchy);
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Shared by AddNewItemToHierarchy and ChangeItemInHierarchy. It places element `a_slave`
        /// under element `a_master` in hierarchy `a_hierarchy`, or makes it a root when `a_master`
        /// is null, and returns the refreshed hierarchy DTO or null.
        /// </summary>
        private HierarchyDT ChangeElementInHierarchy(int a_hierarchy, int? a_master, int a_slave)
        {
            using (ITransaction transaction = DataContext.Current().BeginTransaction())
            {
                var hierarchy = DataContext.Current().GetById<TV>(a_hierarchy);
                var slave = DataContext.Current().GetById<T>(a_slave);

                if (hierarchy != null && slave != null)
                {
                    // A master id that matches no element falls through to return null without
                    // committing, so the slave is not silently made a root.
                    if (a_master != null)
                    {
                        var master = DataContext.Current().GetById<T>((int)a_master);
                        if (master != null)
                        {
                            slave.SetSuperior(hierarchy, master);
                            // The success event is raised before Commit, so its handlers run while
                            // the transaction is still open.
                            DomainEvents.ActionSuccess.Raise();
                            transaction.Commit();
                            return HierarchyDTFactory.Create<T>(hierarchy);
                        }
                    }
                    else
                    {
                        // A null master means the element goes to the top level of this hierarchy,
                        // through MakeRoot instead of SetSuperior.
                        slave.MakeRoot(hierarchy);
                        DomainEvents.ActionSuccess.Raise();
                        transaction.Commit();
                        return HierarchyDTFactory.Create<T>(hierarchy);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Places hierarchy `a_slave` under item `a_master` of hierarchy `a_hierarchy`, committing
        /// and returning the parent's DTO, or returns null when either hierarchy is missing.
        /// </summary>
        private HierarchyDT ChangeSubhierarchy(int a_hierarchy, int? a_master, int a_slave)
        {
            using (ITransaction transaction = DataContext.Current().BeginTransaction())
            {
                var hierarchy = DataContext.Current().GetById<TV>(a_hierarchy);
                var slave = DataContext.Current().GetById<TV>(a_slave);

                if (hierarchy != null && slave != null)
                {
                    // Stays null both when no master id is given and when the id matches no
                    // element. In both cases SetSuperior receives null, unlike
                    // ChangeElementInHierarchy, which rejects an unknown master.
                    T master = null;

                    if (a_master != null)
                    {
                        master = DataContext.Current().GetById<T>((int)a_master);
                    }

                    // Called on the slave hierarchy, with the parent hierarchy and master element
                    // as arguments.
                    slave.SetSuperior(hierarchy, master);
                    transaction.Commit();

                    return HierarchyDTFactory.Create<T>(hierarchy);
                }
                return null;
            }
        }

        /// <summary>
        /// Walks from the relation of `a_itemId` in hierarchy `a_id` up through master elements to
        /// the root, prepending each slave id formatted by TreeUtils.FormatUnit followed by '|'.
        /// For example, item 7 under 4 under root 2 gives F(2)|F(4)|F(7)|, where F is FormatUnit.
        /// It returns an empty builder when the item has no relation in that hierarchy.
        /// </summary>
        protected StringBuilder GetSelectionPath<TC>(int a_id, int a_itemId) where TC : Relation<T>
        {
            StringBuilder treePath = new StringBuilder();

            var currentHierarchy = RelationRepository.FindByParameters<TC>(a_id, a_itemId);

            if (currentHierarchy != null)
            {
                // The starting item is written first, and ancestors are inserted at the front, so
                // the finished path reads root first.
                treePath.AppendFormat("{0}|", TreeUtils.FormatUnit(currentHierarchy.Slave.Id));

                // The loop ends at a relation with no master, which is the root relation of this
                // item's chain.
                while (currentHierarchy.Master != null)
                {
                    // Only the master's superior relation within hierarchy `a_id` is followed, so
                    // a master that also sits in other hierarchies does not lead the walk out of
                    // this one.
                    currentHierarchy = currentHierarchy.Master.Superiors.Where(x => x.Hierarchy.Id == a_id).Cast<TC>().FirstOrDefault();
                    treePath.Insert(0, String.Format("{0}|", TreeUtils.FormatUnit(currentHierarchy.Slave.Id)));
                }
            }

            return treePath;
        }

        #endregion

        /// <summary>
        /// Set only in the constructor; it serves relation lookups for GetHierarchiesWithObject and
        /// GetSelectionPath.
        /// </summary>
        protected IRelationRepository RelationRepository { get; private set; }
        protected IHierarchyRepository HierarchyRepository { get; private set; }
        /// <summary>
        /// Used only by GetUnitsForMarkHierarchy.
        /// </summary>
        private readonly IUnitHierarchyRepository m_unitRelation;
    }
}
