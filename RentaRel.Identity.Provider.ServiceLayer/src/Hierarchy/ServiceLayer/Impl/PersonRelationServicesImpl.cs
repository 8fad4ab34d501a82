/*
 * Reads person relations and exchanges them through a syndication feed. GetModifiedObjects turns
 * PersonRelationVersion changes since a date into SyndicationItems, each with a
 * RelationDT<PersonDT> holding the relation's hierarchy and both persons. ProcessVersion reads
 * that shape back, and SaveVersion stores it under the source id. Before storing, SaveVersion
 * checks that the hierarchy and persons exist locally. When any of them is missing, it builds feed
 * items for those objects through the hierarchy or person service and returns them without saving
 * the relation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.ServiceModel.Syndication;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.Versions;
using Hierarchy.ServiceLayer.Interfaces;
using History.DomainModel;
using History.ServiceLayer.Versions;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Hierarchy.ServiceLayer.Impl
{
    public class PersonRelationServicesImpl: BaseServiceLayer, IPersonRelationServices, IVersionProvider
    {
        /// <summary>
        /// Used only by the two lookup methods; the static SaveVersion works through DataContext
        /// directly.
        /// </summary>
        private readonly IRelationRepository m_repository;

        /// <summary>
        /// Static and resolved through ObjectBuilder on each access, so the static SaveVersion can
        /// reach the hierarchy service without an instance.
        /// </summary>
        protected static IHierarchyServices<Person> HierarchyServices
        {
            get
            {
                return RentaRel.Framework.ObjectBuilder.GetInstance<IHierarchyServices<Person>>();
            }
        }

        /// <summary>
        /// Resolved the same way as HierarchyServices; SaveVersion uses it to build feed items for
        /// persons it cannot find.
        /// </summary>
        protected static IPersonServices PersonService
        {
            get
            {
                return RentaRel.Framework.ObjectBuilder.GetInstance<IPersonServices>();
            }
        }

        public PersonRelationServicesImpl(IRelationRepository a_relRepository)
        {
            m_repository = a_relRepository;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public IList<Relation<Person>> GetAllPersonRelations(out int a_nCount)
        {
            // The repository call sets a_nCount, and its results are copied into a list before
            // returning.
            return
                m_repository.
                FindByParameters<Relation<Person>>(out a_nCount).ToList();
        }
        
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
        public Relation<Person> GetPersonRelationByParameters(int a_hierarchyId, int? a_masterID, int a_slaveId)
        {
            return m_repository.
                FindByParameters<Relation<Person>>(a_hierarchyId, a_masterID, a_slaveId);
        }

        #region Syndication

        public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
        {
            List<SyndicationItem> retItems = new List<SyndicationItem>();

            using (DataContext.Current().ContinueTransaction())
            {
                // ids maps each modified relation's id to the value passed to GetSyndicationItem
                // for that relation.
                var ids = GetModifiedIds(VersionService.GetModifiedObjects<PersonRelationVersion>(a_dateTime));

                // The hierarchy is flattened into a HierarchyDT with Roots null, and both persons
                // are wrapped in PersonDT, so each item describes the relation without loading the
                // hierarchy tree.
                var relations = DataContext.Current().
                    GetByIds<Relation<Person>>(ids.Keys).
                    Select(
                        a_item =>
                        new RelationDT<PersonDT>(new HierarchyDT()
                                                     {
                                                         Activated = a_item.Hierarchy.Activated,
                                                         Id = a_item.Hierarchy.Id,
                                                         Name = a_item.Hierarchy.Name,
                                                         Published = a_item.Hierarchy.Published,
                                                         Roots = null
                                                     }, new PersonDT(a_item.Master), new PersonDT(a_item.Slave),
                                                 string.Empty));

                // The projection is deferred and runs during this loop, still inside the
                // ContinueTransaction block, where Hierarchy, Master and Slave are read.
                foreach (var relation in relations)
                {
                    var syndicationItem = GetSyndicationItem(ids[relation.Id], typeof(Relation<Person>), relation);
                    retItems.Add(syndicationItem);
                }
            }
            return retItems;
        }

        public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
        {
            return SaveVersion(a_content.ReadContent<RelationDT<PersonDT>>(), a_operation);
        }

        /// <summary>
        /// Imports one relation under its source id; when its hierarchy or a person is missing, the
        /// relation is not saved and the returned items are those generated for the missing objects.
        /// </summary>
        private static IEnumerable<SyndicationItem> SaveVersion(RelationDT<PersonDT> a_relationDt, Operation a_operation)
        {
            var retItems = new List<SyndicationItem>();

            // Relations are imported under their source id, so an Id of 0 or below throws before
            // anything is read or written.
            if (a_relationDt.Id <= 0)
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
                        var relation = DataContext.Current().GetById<Relation<Person>>(a_relationDt.Id);

                        var masterDt = a_relationDt.Master;
                        Person master = null;
                        // A relation with no master is accepted: master stays null and is passed
                        // on as null to PersonRelation and UpdateImportedData.
                        if (masterDt != null)
                        {
                            master = DataContext.Current().GetById<Person>(a_relationDt.Master.Id);
                            if (master == null)
                            {
                                // The feed item for the unknown person is returned to the caller
                                // and the relation is not saved this time.
                                retItems.Add(PersonService.GetSyndicationItem(Operation.Insert, typeof(PersonInfoDT),
                                                                 new PersonInfoDT(a_relationDt.Master.Id,
                                                                                  a_relationDt.Master.PrimaryId)));
                            }
                        }

                        // Unlike the master, the slave is required: a_relationDt.Slave is read
                        // without a null check.
                        var slave = DataContext.Current().GetById<Person>(a_relationDt.Slave.Id);
                        if (slave == null)
                        {
                            // Same as for the master: the feed item for the unknown person is
                            // returned and the relation is not saved this time.
                            retItems.Add(PersonService.GetSyndicationItem(Operation.Insert, typeof(PersonInfoDT),
                                                             new PersonInfoDT(a_relationDt.Slave.Id,
                                                                              a_relationDt.Slave.PrimaryId)));
                        }
                        var hierarchy = DataContext.Current().GetById<Hierarchy<Person>>(a_relationDt.Hierarchy.Id);
                        if (hierarchy == null)
                        {
                            // Only this feed item is returned to the caller; the relation is not
                            // saved this time.
                            retItems.Add(HierarchyServices.GetSyndicationItem(Operation.Insert, typeof(Hierarchy<Person>),
                                                                              a_relationDt.Hierarchy));
                        }

                        // Any missing dependency ends the import here, before Commit. For example,
                        // with the master and slave unknown but the hierarchy present, two person
                        // items are returned and the relation is not written.
                        if (retItems.Count > 0)
                        {
                            return retItems.AsEnumerable();
                        }


                        // Reaching this point means the hierarchy and slave exist, and the master
                        // exists unless the DTO had none.
                        if (relation == null)
                        {
                            relation = new PersonRelation(hierarchy, master, slave);
                            isNew = true;
                        }

                        // For an existing relation this repoints its hierarchy, master and slave;
                        // for a new one it also sets the source id.
                        relation.UpdateImportedData(a_relationDt.Id, hierarchy, master, slave);

                        if (isNew)
                        {
                            DataContext.Current().Insert(relation);
                        }
                        else
                        {
                            DataContext.Current().SubmitChanges();
                        }

                        tran.Commit();
                    }
                    break;
                case Operation.Remove:
                    // Removal looks the relation up by its source id and deletes it, returning the
                    // empty list.
                    var personRelation = DataContext.Current().GetById<Relation<Person>>(a_relationDt.Id);
                    DataContext.Current().Delete(personRelation);
                    break;
            }

            return retItems.AsEnumerable();
        }
        #endregion
    }
}
