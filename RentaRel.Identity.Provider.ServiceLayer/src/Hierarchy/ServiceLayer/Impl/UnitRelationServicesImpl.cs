/*
 * Manages unit-to-unit relations within a hierarchy. It looks relations up and returns
 * UnitRelationDT wrappers, lists the relations where a unit is master or slave, finds the
 * hierarchies two units share, and re-points relations from one unit to another. It also exports
 * and imports relations as syndication version items. The repository given to the constructor runs
 * the parameter queries, while DataContext.Current() handles loads by id, inserts and
 * transactions. On import, the relation's units and hierarchy must already exist locally; when any
 * is missing, Add items for the missing objects are returned and the relation is not saved.
 */
using System.Collections.Generic;
using System.Linq;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer.Impl;
using RentaRel.Framework.Data;
using System.Collections.ObjectModel;
using RentaRel.Framework.Data.Entities;
using History.ServiceLayer.Impl;
using System.Data;
using RentaRel.Framework;
using History.ServiceLayer.Versions;
using History.DomainModel;
using Hierarchy.DomainModel.Versions;
using System.ServiceModel.Syndication;
using System;
using System.Security.Permissions;

namespace Hierarchy.ServiceLayer.Impl
{
    public class UnitRelationServicesImpl : BaseServiceLayer, IUnitRelationServices, IVersionProvider
    {
        private readonly IRelationRepository m_repository;
        /// <summary>
        /// Resolved from ObjectBuilder on each access, not cached in a field.
        /// </summary>
        private static IUnitServices UnitServices { get { return ObjectBuilder.GetInstance<IUnitServices>(); } }

        public UnitRelationServicesImpl(IRelationRepository a_uRepository)
        {
            m_repository = a_uRepository;
        }

        /// <summary>
        /// Either of the two roles satisfies the demand, because stacked PrincipalPermission
        /// attributes combine as a union.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public UnitRelationDT GetUnitRelationById(int a_id)
        {
            TraceInformation();

            // A missing id gives null instead of an empty DTO.
            var relation = DataContext.Current().GetById<UnitRelation>(a_id);
            if (relation == null)
                return null;

            return new UnitRelationDT(relation);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public UnitRelationDT GetUnitRelationByParameters(int a_hierarchyID, int a_unitSlaveID)
        {
            // Finds the relation by hierarchy and slave unit only, without the master.
            var relation = m_repository.FindByParameters<UnitRelation>(a_hierarchyID, a_unitSlaveID);
            
            if (relation == null)
                return null;

            return new UnitRelationDT(relation);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public UnitRelationDT GetUnitRelationByParameters(int a_hierarchyId, int? a_masterId, int a_slaveId)
        {
            // a_masterId may be null and is passed to the repository unchanged.
            var relation = m_repository.FindByParameters<UnitRelation>(a_hierarchyId, a_masterId, a_slaveId);

            if (relation == null)
                return null;

            return new UnitRelationDT(relation);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        private List<UnitRelationDT> GetUnitRelations(int a_unit_id)
        {
            // Collects every relation the repository returns for this unit id, each wrapped as a
            // DTO.
            return m_repository.FindByParameters<UnitRelation>(a_unit_id).Select(x => new UnitRelationDT(x)).ToList();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IList<UnitRelation> GetAllUnitRelations(out int a_nCount)
        {
            // The repository fills a_nCount, and the result list is built immediately.
            return m_repository.FindByParameters<UnitRelation>(out a_nCount).ToList();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        private List<UnitRelation> GetUnitRelationsWhereUnitIsMaster(int a_unit_id)
        {
            return m_repository.FindMasterByParameters<UnitRelation>(a_unit_id).ToList();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        private List<UnitRelation> GetUnitRelationsWhereUnitIsSlave(int a_unit_id)
        {
            return m_repository.FindSlaveByParameters<UnitRelation>(a_unit_id).ToList();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public DataTable GetDataTableUnitRelation(IEnumerable<UnitRelationDT> a_unitRelCollection)
        {
            TraceInformation();
            return DataTableConverter.DataTableConverter.ConvertToDataTable<UnitRelationDT>(a_unitRelCollection);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Collection<HierarchyDT> GetCommonHierarchiesForUnits(int a_merged_id, int a_unit_to_merge_to)
        {
            List<UnitRelationDT> unitRelations_merged = GetUnitRelations(a_merged_id);
            List<UnitRelationDT> unitRelations_to = GetUnitRelations(a_unit_to_merge_to);

            Collection<HierarchyDT> hierarchies = new Collection<HierarchyDT>();
            List<string> memory = new List<string>();

            foreach (UnitRelationDT unitRelation_merged in unitRelations_merged)
            {
                foreach (UnitRelationDT unitRelation in unitRelations_to)
                {
                    // memory holds the names already added, so a hierarchy matched by several
                    // relation pairs is added once.
                    if (unitRelation.Hierarchy.Id == unitRelation_merged.Hierarchy.Id && !memory.Contains(unitRelation_merged.Hierarchy.Name))
                    {
                        memory.Add(unitRelation_merged.Hierarchy.Name);
                        hierarchies.Add(unitRelation_merged.Hierarchy);
                    }
                }
            }
            return hierarchies;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool UpdateMasterField(int a_oldValue, int a_newValue)
        {
            bool flag = true;

            TraceInformation();
            List<UnitRelation> unitRelations = GetUnitRelationsWhereUnitIsMaster(a_oldValue);
            Unit unit = UnitServices.GetUnitNotDTById(a_newValue);

            foreach (UnitRelation unitRelation in unitRelations)
            {
                // true tells Update to replace the master side.
                flag &= unitRelation.Update(unit, true);
            }
            return flag;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public bool UpdateSlaverField(int a_oldValue, int a_newValue)
        {
            bool flag = true;

            TraceInformation();
            List<UnitRelation> unitRelations = GetUnitRelationsWhereUnitIsSlave(a_oldValue);
            Unit unit = UnitServices.GetUnitNotDTById(a_newValue);

            foreach (UnitRelation unitRelation in unitRelations)
            {
                flag &= unitRelation.Update(unit, false);
            }
            return flag;
        }

        public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
        {
            var relations = new List<SyndicationItem>();
            using (DataContext.Current().ContinueTransaction())
            {
                // dict maps each changed relation id to its recorded operation, which becomes the
                // operation of the syndication item.
                var dict = GetModifiedIds(VersionService.GetModifiedObjects<UnitRelationVersion>(a_dateTime));
                List<UnitRelationDT> l = DataContext.Current().GetByIds<UnitRelation>(dict.Keys).Select(a_item => new UnitRelationDT(a_item)).ToList();
                foreach (var item in l)
                {
                    SyndicationItem si = GetSyndicationItem( dict[item.Id], typeof(UnitRelation), item);
                    relations.Add(si);
                }
                return relations;
            }
        }

        public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
        {
            UnitRelationDT relation = a_content.ReadContent<UnitRelationDT>();

            return SaveVersion(relation, a_operation);
        }

        /// <summary>
        /// Add and Modify upsert the relation only when its hierarchy, slave and optional master
        /// all exist locally. Otherwise, an Add item for each missing object is returned and
        /// nothing is written.
        /// </summary>
        private IEnumerable<SyndicationItem> SaveVersion(UnitRelationDT a_unitRelationDt, Operation a_operation)
        {
            List<SyndicationItem> sl = new List<SyndicationItem>();
            // Ids of 0 or below are rejected before any lookup.
            if (a_unitRelationDt.Id <= 0)
                throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
            switch (a_operation)
            {
                case Operation.Add:
                case Operation.Modify:
                using (var transaction = DataContext.Current().ContinueTransaction())
                {
                    bool newObject = false;
                    var  curentObject= DataContext.Current().GetById<UnitRelation>(a_unitRelationDt.Id);
                    UnitDT slave = a_unitRelationDt.Slave;
                    UnitDT master = a_unitRelationDt.Master;
                    HierarchyDT hierarchy = a_unitRelationDt.Hierarchy;
					
                    Unit mas = null;
                    // The master is optional (a null master is allowed), while the slave and the
                    // hierarchy are always dereferenced.
                    if (master != null)
                    {
                        mas = DataContext.Current().GetById<Unit>(master.Id);
                    }
                    var sla = DataContext.Current().GetById<Unit>(slave.Id);

                    if (master != null && mas == null)
                        sl.Add(GetSyndicationItem(Operation.Add, typeof(Unit), master));

                    if (sla == null)
                        sl.Add(GetSyndicationItem(Operation.Add, typeof(Unit), slave));

                    var hier = DataContext.Current().GetById<UnitHierarchy>(hierarchy.Id);
                    
					if (hier == null)
                        sl.Add(GetSyndicationItem(Operation.Add, typeof(UnitHierarchy), hierarchy));

                    // Returns before any write, so a relation with a missing dependency is never
                    // saved.
                    if (sl.Count > 0)
                        return sl;
                    if (curentObject == null)
                    {
                        curentObject = new UnitRelation(hier, mas, sla);
                        newObject = true;
                    }
                    // Applied to both new and existing relations, so imported Id and links
                    // overwrite the local values.
                    curentObject.UpdateImportedData(a_unitRelationDt.Id, hier, mas, sla);
                    if (newObject && sl.Count() == 0)
                        DataContext.Current().Insert(curentObject);
                    else
                        DataContext.Current().SubmitChanges();
                    transaction.Commit();
                }
                break;
                case Operation.Delete:
                    // A missing relation is ignored, and Delete returns an empty list.
                    var objectToDelete = DataContext.Current().GetById<UnitRelation>(a_unitRelationDt.Id);
                    if (objectToDelete != null)
                        DataContext.Current().Delete(objectToDelete);
                    break;
            }
            
            return sl;
        }

        
    }
}
