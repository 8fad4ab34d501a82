/*
 * Declares the unit relation service. It reads relations by id or by hierarchy and slave ids,
 * lists the hierarchies two units have in common, rewrites master or slave references from an old
 * id to a new one, and converts relations into a DataTable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using History.ServiceLayer.Versions;
using Hierarchy.DomainModel;

namespace Hierarchy.ServiceLayer
{
    public interface IUnitRelationServices: IVersionProvider
    {
        UnitRelationDT GetUnitRelationById(int a_id);
        IList<UnitRelation> GetAllUnitRelations(out int a_nCount);
        UnitRelationDT GetUnitRelationByParameters(int a_hierarchyId, int a_slaveId);
        /// <summary>
        /// This overload adds a nullable master id between hierarchy and slave; the other overload
        /// takes no master at all.
        /// </summary>
        UnitRelationDT GetUnitRelationByParameters(int a_hierarchyId, int? a_masterId, int a_slaveId);
        Collection<HierarchyDT> GetCommonHierarchiesForUnits(int a_merged_id, int a_unit_to_merge_to);
        /// <summary>
        /// UpdateMasterField and UpdateSlaverField both take an old and a new int and report a
        /// bool.
        /// </summary>
        bool UpdateMasterField(int a_oldValue, int a_newValue);
        bool UpdateSlaverField(int a_oldValue, int a_newValue);
        DataTable GetDataTableUnitRelation(IEnumerable<UnitRelationDT> a_person);
    }
}
