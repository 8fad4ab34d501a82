/*
 * Serves person hierarchies: creating, reading one item, removing, and exchanging hierarchies
 * through a syndication feed, while the four sub-hierarchy operations throw NotSupportedException.
 * Writes go through DataContext.Current() inside a transaction, and outcomes are reported by
 * raising DomainEvents. GetModifiedObjects turns PersonHierarchyVersion changes since a date into
 * SyndicationItems carrying a HierarchyDT. ProcessVersion reads that same shape back and
 * SaveVersion inserts, updates or removes the hierarchy under its source id. Removal, both local
 * and by feed, deletes the hierarchy's Relation<Person> rows before the hierarchy itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.ServiceModel.Syndication;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.Versions;
using Hierarchy.ServiceLayer.Utils;
using History.DomainModel;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.ServiceLayer.Impl
{
    public class PersonHierarchyServicesImpl: HierarchyServiceImpl<Person, Hierarchy<Person>>
    {

        /// <summary>
        /// Only forwards the three repositories to the base class; RelationRepository, used below,
        /// comes from there.
        /// </summary>
        public PersonHierarchyServicesImpl(IHierarchyRepository a_hierarchy, 
                                           IRelationRepository a_relation,
                                           Hierarchy.DomainModel.IRepositories.IUnitHierarchyRepository a_unitRelation)
            : base(a_hierarchy, a_relation, a_unitRelation)
        {
            
        }

        /// <summary>
        /// Requires the edit role, like removal; the new hierarchy is inserted and
        /// committed before the DTO is built, so the DTO carries the persisted id.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HPER_EDT")]
        public override HierarchyDT CreateNewHierarchy(string a_name)
        {
            BaseServiceLayer.TraceInformation();

            using(var tran = DataContext.Current().BeginTransaction())
            {
                // The name is the only input; the id is assigned on Insert, and the Commit below
                // comes before the DTO is built from ctDef.
                var ctDef = new Hierarchy.DomainModel.PersonHierarchy(a_name);
                DataContext.Current().Insert(ctDef);

                tran.Commit();

                return HierarchyDTFactory.Create(ctDef);
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HPER_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HPER__LCL_EDT")]
        public override HierarchyItemDT GetHierarchyItem(int a_id, int a_item)
        {
            // A null master argument leaves the master out of the lookup, so the relation is found
            // by hierarchy id and item id alone.
            var relation = RelationRepository.FindByParameters<Relation<Person>>(a_id, a_item, null);
            if(relation != null)
            {
                // The item DTO is built from the slave side of the relation: the slave person and
                // its subordinates.
                return HierarchyItemDTFactory.Create(relation.Hierarchy, relation.Slave, relation.Slave.Subordinates);
            }
            // A missing relation is reported through the SearchError event as well as by the null
            // result.
            DomainEvents.SearchError.Raise();
            return null;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HPER_EDT")]
        public override bool RemoveHierarchy(int a_id)
        {
            using(var tran = DataContext.Current().BeginTransaction())
            {
                var hierarchy = DataContext.Current().GetById<Hierarchy<Person>>(a_id);
                if(hierarchy != null)
                {
                    // Relations are deleted before the hierarchy row so that no relation is left
                    // pointing at a removed hierarchy.
                    RelationRepository.DeleteByHierarchy<Relation<Person>>(hierarchy.Id);
                    DataContext.Current().Delete(hierarchy);
                    tran.Commit();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.RemoveError.Raise();
                }
                
                // Returns true whether or not the hierarchy existed; only the raised event
                // (ActionSuccess or RemoveError) tells the two cases apart.
                return true;
            }
        }

        /// <summary>
        /// Person hierarchies have no sub-hierarchies, so this and the next three overrides reject
        /// the call with NotSupportedException.
        /// </summary>
        public override HierarchyDT AddNewSubHierarchyToHierarchy(int a_id, int? a_masterItemId, int a_slaveHierarchyId)
        {
            throw new NotSupportedException("Operacja nie jest suportowana dla hierarchi personalnej.");
        }
        
        public override HierarchyDT ChangeSubhierarachyInHierarchy(int a_id, int? a_newMasterItemId, int a_slaveHierarchyId)
        {
            throw new NotSupportedException("Operacja nie jest suportowana dla hierarchi personalnej.");
        }

        public override bool RemoveSubhierarchyFromHierarchy(int a_id, int a_removedHierarchyId)
        {
            throw new NotSupportedException("Operacja nie jest suportowana dla hierarchi personalej.");
        }

        public override IEnumerable<HierarchyRelationDT> GetAllSubhierarachyForHierarchy(int a_hierarchyId)
        {
            throw new NotSupportedException("Operacja nie jest suportowana dla hierarchi personalnej.");
        }

        #region Syndication

        public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
        {
            List<SyndicationItem> retItems = new List<SyndicationItem>();

            using (DataContext.Current().ContinueTransaction())
            {
                // ids maps each modified hierarchy's id to the value passed to GetSyndicationItem
                // for that hierarchy.
                var ids = GetModifiedIds(VersionService.GetModifiedObjects<PersonHierarchyVersion>(a_dateTime));

                // Roots is set to null, so feed items carry only the hierarchy's own fields and
                // not its tree.
                var hierarchies = DataContext.Current().
                                    GetByIds<Hierarchy<Person>>(ids.Keys).
                                    Select(a_item => new HierarchyDT() { Activated = a_item.Activated, Id = a_item.Id, Roots = null, Name = a_item.Name, Published = a_item.Published });                    
                
                // The Select is deferred and runs during this loop, so entity reads still happen
                // inside the ContinueTransaction block.
                foreach (HierarchyDT hierarchyDt in hierarchies)
                {
                    // ids[hierarchyDt.Id] always hits, because the hierarchies were loaded by the
                    // keys of that same dictionary.
                    var syndicationItem = GetSyndicationItem(ids[hierarchyDt.Id], typeof(Hierarchy<Person>), hierarchyDt);
                    retItems.Add(syndicationItem);
                }
                return retItems;
            }
        }

        public override IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
        {
            // Expects the HierarchyDT shape that GetModifiedObjects writes, so the two sides of
            // the feed round-trip.
            return SaveVersion(a_content.ReadContent<HierarchyDT>(), a_operation);
        }

        private static IEnumerable<SyndicationItem> SaveVersion(HierarchyDT a_hierarchyDt, Operation a_operation)
        {
            IEnumerable<SyndicationItem> retItems = new List<SyndicationItem>();

            // The object is stored under the id it had at its source, so a DTO with Id 0 or below
            // is rejected before any data is touched.
            if (a_hierarchyDt.Id <= 0)
            {
                throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
            }

            switch (a_operation)
            {
                case Operation.Insert:
                case Operation.Update:

                    using (var tran = DataContext.Current().BeginTransaction())
                    {
                        var isNew = false;
                        // Looking up by the source id decides between inserting a new
                        // PersonHierarchy and updating the existing one.
                        var personHierarchy = 
                            DataContext.Current().GetById<Hierarchy<Person>>(a_hierarchyDt.Id);
                        if (personHierarchy == null)
                        {
                            personHierarchy = new PersonHierarchy();
                            isNew = true;
                        }

                        // UpdateImportedData receives the id too, so a newly created
                        // PersonHierarchy takes the source id rather than a fresh one.
                        personHierarchy.UpdateImportedData(a_hierarchyDt.Id, 
                                                           a_hierarchyDt.Name, 
                                                           a_hierarchyDt.Published, 
                                                           a_hierarchyDt.Activated);

                        if (isNew)
                        {
                            DataContext.Current().Insert(personHierarchy);
                        }
                        else
                        {
                            DataContext.Current().SubmitChanges();
                        }

                        tran.Commit();

                        // Insert and update return an empty sequence; Remove does too, as retItems
                        // keeps its initial empty list.
                        retItems = new List<SyndicationItem>().AsEnumerable();
                    }
                    break;
                case Operation.Remove:

                    // Finds every relation whose Hierarchy.Id equals the removed id and collects
                    // their ids, so they can be deleted in one DeleteByIds call.
                    var relations = DataContext.Current().Session().CreateCriteria(typeof(Relation<Person>)).
                                        Add(Restrictions.Eq("Hierarchy.Id", a_hierarchyDt.Id)).List<Relation<Person>>();
                    List<int> toDelete = new List<int>();
                    foreach (var personRelation in relations)
                    {
                        toDelete.Add(personRelation.Id);
                    }
                    
                    DataContext.Current().DeleteByIds<Relation<Person>>(toDelete);
                    // The hierarchy goes last, after its relations, in the same order as
                    // RemoveHierarchy.
                    DataContext.Current().DeleteById<Hierarchy<Person>>(a_hierarchyDt.Id);
                    
                    break;
            }

            return retItems;
        }


        #endregion

    }
}
