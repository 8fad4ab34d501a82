/*
 * Serves unit hierarchies: it creates and removes UnitHierarchy records, builds DTOs for hierarchy
 * items and sub-hierarchy links, computes a '|'-separated selection path for a tree item, and
 * exchanges hierarchy versions as syndication items. Every read and write goes through the ambient
 * DataContext.Current(), and writes run inside a transaction that is committed only after all
 * steps have run. Lookups combine two relation kinds: UnitRelation rows that link units inside one
 * hierarchy, and HierarchyRelation<Unit> rows that link one hierarchy under another. Several
 * methods try the first kind and fall back to the second. GetModifiedObjects is the export side of
 * version synchronisation, and ProcessVersion with SaveVersion is the import side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using Hierarchy.ServiceLayer.Utils;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using History.ServiceLayer.Versions;
using History.DomainModel;
using Hierarchy.DomainModel.Versions;
using System.ServiceModel.Syndication;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.ServiceLayer.Impl
{
    public class UnitHierarchyServicesImpl : HierarchyServiceImpl<Unit, UnitHierarchy>
    {
        public UnitHierarchyServicesImpl(IHierarchyRepository a_hierarchy, IRelationRepository a_relation, IUnitHierarchyRepository a_unitRelation) : base(a_hierarchy, a_relation, a_unitRelation)
        { 
        }

        /// <summary>
        /// The caller must hold the role named in the attribute. The DTO is built from the entity
        /// after the insert has been committed.
        /// </summary>
        [System.Security.Permissions.PrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public override HierarchyDT CreateNewHierarchy(string a_name)
        {
            TraceInformation();
            using (var transaction = DataContext.Current().BeginTransaction())
            {
                var hierarchy = new UnitHierarchy(a_name);
                DataContext.Current().Insert(hierarchy);
                transaction.Commit();
                return HierarchyDTFactory.Create<Unit>(hierarchy);
            }
        }
        
        /// <summary>
        /// First looks for a UnitRelation in hierarchy a_id whose slave is a_item, and builds the
        /// item from that relation's hierarchy, slave and the slave's subordinates. If there is
        /// none, it falls back to a hierarchy-to-hierarchy link. It returns null when neither
        /// lookup matches.
        /// </summary>
        public override HierarchyItemDT GetHierarchyItem(int a_id, int a_item)
        {
            UnitRelation relation = RelationRepository.FindByParameters<UnitRelation>(a_id, a_item);
            if (relation != null)
            {
                return HierarchyItemDTFactory.Create<Unit>(relation.Hierarchy, relation.Slave, relation.Slave.Subordinates);
            }

            // The fallback needs both the hierarchy link and the unit loaded by a_item; if either
            // is missing, the method returns null.
            HierarchyRelation<Unit> hierarchyRelation = RelationRepository.FindByParameters<HierarchyRelation<Unit>>(a_id, a_item, true);
            var unit = DataContext.Current().GetById<Unit>(a_item);
            
            if (hierarchyRelation != null && unit != null)
                return HierarchyItemDTFactory.Create<Unit>(hierarchyRelation.Slave, unit, unit.Subordinates);

            return null;
        }

        /// <summary>
        /// Builds the path of a tree item, converted by TreeUtils.GetId, within hierarchy a_id. If
        /// the item is not found directly, it looks for the item in a sub-hierarchy linked to a_id
        /// and joins the two partial paths.
        /// </summary>
        public override string GetHierarchySelectionPath(int a_id, string a_treeItemId)
        {
            var sb = GetSelectionPath<UnitRelation>(a_id, TreeUtils.GetId(a_treeItemId));

            // zabezpieczenie na wypadek podania nieistniejącej relacji drzewa i sprawdzenie, czy element jest najwyżej w hierarchii
            if (sb.Length == 0)
            {
                // Reached only when no path was found in a_id, which covers an item that does not
                // exist in this tree or an item at the top of the hierarchy.
                HierarchyRelation<Unit> hierarchyRelation = RelationRepository.FindByParameters<HierarchyRelation<Unit>>(a_id, TreeUtils.GetId(a_treeItemId), true);

                if (hierarchyRelation != null)
                {
                    if (hierarchyRelation.Master != null)
                    {
                        // When the linked hierarchy hangs below a master, the path to that master
                        // inside a_id comes first.
                        sb.AppendFormat("{0}", GetSelectionPath<UnitRelation>(a_id, hierarchyRelation.Master.Id));
                    }

                    // The linked hierarchy's own marker is added next, followed by a separator, so
                    // the path walks from the parent tree into the sub-hierarchy.
                    sb.AppendFormat("{0}|", TreeUtils.FormatHierarchy(hierarchyRelation.Slave.Id));
                    // Completes the path by searching for the item inside the sub-hierarchy
                    // (Slave.Id) instead of a_id.
                    sb.Append(GetSelectionPath<UnitRelation>(hierarchyRelation.Slave.Id, TreeUtils.GetId(a_treeItemId)));
                } 
            }

            // Each segment ends with '|', so the trailing one is cut, for example "a|b|" becomes
            // "a|b". An unresolved item yields an empty string.
            return sb.ToString().TrimEnd('|');
        }

        public override IEnumerable<HierarchyRelationDT> GetAllSubhierarachyForHierarchy(int a_hierarchyId)
        {
            // The list is built immediately, so the query runs inside this call.
            return HierarchyRepository.FindSubhierarchies<HierarchyRelation<Unit>>(a_hierarchyId).Select(x => HierarchyRelationDTFactory.Create<Unit>(x)).ToList();
        }

        /// <summary>
        /// Returns true whether or not the hierarchy exists. A missing hierarchy only raises
        /// RemoveError and leaves the transaction uncommitted.
        /// </summary>
        public override bool RemoveHierarchy(int a_id)
        {
            using (ITransaction transaction = DataContext.Current().BeginTransaction())
            {
                var hierarchy = DataContext.Current().GetById<UnitHierarchy>(a_id);

                if (hierarchy != null)
                {
                    // Unit relations and hierarchy links of this hierarchy are deleted before the
                    // hierarchy row itself.
                    RelationRepository.DeleteByHierarchy<UnitRelation>(hierarchy.Id);
                    RelationRepository.DeleteByHierarchy<HierarchyRelation<Unit>>(hierarchy.Id);
                    DataContext.Current().Delete(hierarchy);
                    // The success event is raised before the commit.
                    DomainEvents.ActionSuccess.Raise();
                    transaction.Commit();
                }
                else
                    DomainEvents.RemoveError.Raise();
                return true;
            }
        }

        public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
        {
            List<SyndicationItem> sl = new List<SyndicationItem>();
            using (DataContext.Current().ContinueTransaction())
            {
                // GetModifiedIds maps each changed hierarchy id to the operation recorded for it,
                // and that operation is passed to GetSyndicationItem below.
                var dict = GetModifiedIds(VersionService.GetModifiedObjects<UnitHierarchyVersion>(a_dateTime));
                // Only flat hierarchy fields are exported; Roots is left null, so no tree content
                // travels with the version.
                foreach (HierarchyDT item in DataContext.Current().GetByIds<UnitHierarchy>(dict.Keys).Select(a_item =>
                                                                                                           new HierarchyDT
                                                                                                           {
                                                                                                               Activated = a_item.Activated,
                                                                                                               Id = a_item.Id,
                                                                                                               Name = a_item.Name,
                                                                                                               Published = a_item.Published,
                                                                                                               Roots = null
                                                                                                           }))
                {
                    SyndicationItem si = GetSyndicationItem(dict[item.Id], typeof(Hierarchy<Unit>), item);
                    sl.Add(si);
                }
                return sl;
            }
        }

        public override IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
        {
            return SaveVersion(a_content.ReadContent<HierarchyDT>(), a_operation);
        }

        /// <summary>
        /// Add and Modify both work as an upsert keyed on the incoming Id: the hierarchy is loaded,
        /// a new one is created when it is absent, and then the imported fields are written.
        /// </summary>
        private static IEnumerable<SyndicationItem> SaveVersion(HierarchyDT a_hierarchyDt, Operation a_operation)
        {
            IEnumerable<SyndicationItem> sl = new List<SyndicationItem>();
            // Import needs an Id above zero; 0 or a negative Id throws before any data is touched.
            if (a_hierarchyDt.Id <= 0)
                throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
            switch (a_operation)
            {
                case Operation.Add:
                case Operation.Modify:
                    using (var transaction = DataContext.Current().BeginTransaction())
                    {
                        var newOrModifiedHierarhy = false;
                        var hierarchy = DataContext.Current().GetById<UnitHierarchy>(a_hierarchyDt.Id);
                        if (hierarchy == null)
                        {
                            hierarchy = new UnitHierarchy();
                            newOrModifiedHierarhy = true;
                        }

                        // Id, name, published and activated flags are copied from the DTO, so a
                        // newly created hierarchy gets the incoming Id.
                        hierarchy.UpdateImportedData(a_hierarchyDt.Id, a_hierarchyDt.Name, a_hierarchyDt.Published , a_hierarchyDt.Activated);
                        if (sl.Count() > 0)
                            return sl;
                        // New hierarchies are inserted; existing ones are saved by flushing
                        // pending changes.
                        if (newOrModifiedHierarhy)
                            DataContext.Current().Insert(hierarchy);
                        else
                            DataContext.Current().SubmitChanges();
                        transaction.Commit();
                        return Enumerable.AsEnumerable<SyndicationItem>(new List<SyndicationItem>());
                    }

                // Delete removes hierarchy links first, then unit relations, and the hierarchy
                // last, each selected by Hierarchy.Id through NHibernate criteria.
                case Operation.Delete:
                    {
                        var guids = DataContext.Current().Session().CreateCriteria(typeof(HierarchyRelation<Unit>))
                                               .Add(NHibernate.Criterion.Restrictions.Eq("Hierarchy.Id", a_hierarchyDt.Id))
                                               .List<HierarchyRelation<Unit>>();
                        List<int> ids = new List<int>();
                        foreach (var guid in guids)
                        {
                            ids.Add(guid.Id);
                        }
                        DataContext.Current().DeleteByIds<HierarchyRelation<Unit>>(ids);

                        var guids1 = DataContext.Current().Session().CreateCriteria(typeof(Relation<Unit>))
                               .Add(NHibernate.Criterion.Restrictions.Eq("Hierarchy.Id", a_hierarchyDt.Id))
                               .List<Relation<Unit>>();
                        List<int> ids1 = new List<int>();
                        foreach (var guid in guids1)
                        {
                            ids1.Add(guid.Id);
                        }
                        DataContext.Current().DeleteByIds<Relation<Unit>>(ids1);
                        // Deleted by id even when no link or relation was found above.
                        DataContext.Current().DeleteById<Hierarchy<Unit>>(a_hierarchyDt.Id);
                    }
                    break;
            }

            // Operations other than Add, Modify and Delete fall through here and return the empty
            // list.
            return sl;
        }
    }
}
