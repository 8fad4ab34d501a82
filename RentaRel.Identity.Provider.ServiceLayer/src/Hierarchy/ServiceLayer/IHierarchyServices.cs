/*
 * Declares the service contract for hierarchies over an element type T, which must derive from
 * HierarchyElement<T>, so each implementation is bound to one kind of element. Callers read
 * hierarchies by id or through filtered, paged and sorted searches. They also create and rename
 * hierarchies, switch their published and activated state, attach, move and remove items and
 * nested hierarchies, and run validations. Results travel as HierarchyDT and related data-transfer
 * objects, which GetDataTableHierarchies flattens into a DataTable. Through IVersionProvider, each
 * implementation also yields syndication items for modified objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Hierarchy.DomainModel;
using History.ServiceLayer.Versions;

namespace Hierarchy.ServiceLayer
{
    public interface IHierarchyServices<T> : IVersionProvider where T : HierarchyElement<T>
    {

        HierarchyDT GetHierarchyById(int a_id);
        IEnumerable<HierarchyDT> GetAllHierarchies(out int a_totalCount);
        /// <summary>
        /// Every filter, paging and sort argument is nullable, so each can be left out. The total
        /// count comes back through the out parameter, beside the returned sequence.
        /// </summary>
        IEnumerable<HierarchyDT> GetHierarchiesByParameters(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount);
        /// <summary>
        /// The two plain ICollection arguments are untyped, so the signature does not say what
        /// their elements are.
        /// </summary>
        IEnumerable<HierarchyDT> GetHierarchiesByParametersWithRestrictions(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount, ICollection a_withoutList, ICollection a_withList);
        HierarchyDT CreateNewHierarchy(string a_name);
        HierarchyDT UpdateHierarchy(int a_id, string a_name);
        /// <summary>
        /// PublishedHierarchy, ActivatedHierarchy and DeactivatedHierarchy return nothing. Their
        /// *AndGetMessage counterparts below take the same id and return a bool and string pair.
        /// </summary>
        void PublishedHierarchy(int a_id);
        void ActivatedHierarchy(int a_id);
        void DeactivatedHierarchy(int a_id);
        /// <summary>
        /// The master item id is nullable, so an item can be added without naming a master. The
        /// slave id is always required.
        /// </summary>
        HierarchyDT AddNewItemToHierarchy(int a_id, int? a_masterItemId, int a_slaveItemId);
        HierarchyDT AddNewSubHierarchyToHierarchy(int a_id, int? a_masterItemId, int a_slaveHierarchyId);
        HierarchyItemDT GetHierarchyItem(int a_id, int a_item);
        string GetHierarchySelectionPath(int a_id, string a_treeItemId);
        /// <summary>
        /// This takes the same argument shape as AddNewItemToHierarchy, with the nullable id
        /// holding the new master.
        /// </summary>
        HierarchyDT ChangeItemInHierarchy(int a_id, int? a_newMasterItemId, int a_slaveItemId);
        HierarchyDT ChangeSubhierarachyInHierarchy(int a_id, int? a_newMasterItemId, int a_slaveHierarchyId);
        IEnumerable<HierarchyRelationDT> GetAllSubhierarachyForHierarchy(int a_hierarchyId);
        /// <summary>
        /// The hierarchy list is an untyped ArrayList, so the signature does not fix what each
        /// element is.
        /// </summary>
        IEnumerable<UnitRelationDT> GetUnitsForMarkHierarchy(int a_hierarchyId, ArrayList a_arrHierarchies);
        bool RemoveItemFromHierarchy(int a_id, int a_removedItemId);
        bool RemoveSubhierarchyFromHierarchy(int a_id, int a_removedHierarchyId);
        bool RemoveHierarchy(int a_id);
        bool IsValidName(int? a_id, string a_name);
        bool IsValidRemoveHierarchy(int a_id);
        bool IsValidRemoveItemFromHierarchy(int a_id, int a_removedItemId);
        /// <summary>
        /// This takes the same id and name as IsValidName but returns a bool with a string instead
        /// of a bare bool.
        /// </summary>
        Tuple<bool, string> GetValidationStatusWithMessage(int? a_id, string a_name);
        DataTable GetDataTableHierarchies(IEnumerable<HierarchyDT> a_relation);
        IEnumerable<HierarchyDT> GetHierarchiesWithObject(int a_nUnitId);
        /// <summary>
        /// This is the pair-returning form of IsValidRemoveHierarchy, taking the same single id.
        /// </summary>
        Tuple<bool, string> RemoveHierarchyValidation(int a_id);
        Tuple<bool, string> PublishAndGetMessage(int a_id);
        Tuple<bool, string> ActivateAndGetMessage(int a_id);
        Tuple<bool, string> DeactivateHierarchyAndGetMessage(int a_id);
    }
}
