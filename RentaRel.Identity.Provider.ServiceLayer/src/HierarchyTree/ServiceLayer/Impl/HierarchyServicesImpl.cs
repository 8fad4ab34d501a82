/*
 * Looks up person trees and unit trees by id and finds a single element inside a given hierarchy.
 * The element is found through its superior relation in that hierarchy, and then the transfer
 * objects are built around it. Person lookups use the ambient DataContext and raise domain events.
 * The unit item lookup uses the injected repository, first checking that at least one kind of
 * identifier was given. Every miss returns null.
 */
using System;
using System.Linq;
using System.Web.Security;
using HierarchyTree.DomainModel;
using HierarchyTree.DomainModel.IRepositories;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using HierarchyTree.ServiceLayer.DataTransfer;
using HierarchyTree.ServiceLayer.Interfaces;
using Unity;
using DataTableConverter;
using System.Data;
using System.Security.Permissions;
using HierarchyTree.DomainModel.Events;

namespace HierarchyTree.ServiceLayer.Impl
{
    /// <summary>
    /// Class for services related to PersonHierarchy tree repository
    /// </summary>
    public class PersonTreeServicesImpl : IPersonTreeServices
    {
        /// <summary>
        /// Get a hierarchy by id
        /// </summary>
        /// <param name="a_id">The id of the hierarchy to get</param>
        /// <returns>The requested hierarchy if found</returns>
        public PersonHierarchyDT GetHierarchyById(int a_id)
        {
            // Uses the ambient data context, so a DataContext must be current for the caller.
            PersonHierarchy personTree = DataContext.Current().GetById<PersonHierarchy>(a_id);

            if (personTree != null)
            {
                PersonHierarchyDT rdo = new PersonHierarchyDT(personTree);
                // A hierarchy that exists but has no roots is still returned, but TreeEmpty is
                // raised first.
                if (rdo.Roots.Count == 0)
                {
                    DomainEvents.TreeEmpty.Raise();
                }

                return rdo;
            }
            else
            {
                // Only a missing hierarchy raises SearchError; GetHierarchyItem returns null
                // without raising any event.
                DomainEvents.SearchError.Raise();
                return null;
            }
        }

        /// <summary>
        /// Get an item from a hierarchy by unique ID of a hierarchy and unique id an element
        /// </summary>
        /// <param name="a_id">The id of the hierarchy</param>
        /// <param name="a_item">The unity id of the hierarchy element</param>
        /// <returns>Hierarchy element if found</returns>
        public PersonHierarchyItemDT GetHierarchyItem(int a_id, int a_item)
        {
            // a_item is the person's id, while a_id is only used to choose which hierarchy the
            // person must belong to.
            Person item = DataContext.Current().GetById<Person>(a_item);

            if (item != null)
            {
                // The person counts as part of hierarchy a_id only through a superior relation in
                // it, and the first such relation is used; its Slave is the person just loaded.
                Relation<Person> subordinate = item.Superiors.Where(x => x.Hierarchy.Id == a_id).FirstOrDefault();
                if (subordinate != null)
                {
                    // The relation's hierarchy is cast to PersonHierarchy, which throws
                    // InvalidCastException if the relation points at another hierarchy type.
                    return new PersonHierarchyItemDT(new PersonHierarchyDT((PersonHierarchy)subordinate.Hierarchy), subordinate.Slave, subordinate.Slave.Subordinates);
                }                
            }

            return null;
        }
    }

    /// <summary>
    /// Class for services related to Unit tree repository
    /// </summary>
    public class UnitTreeServicesImpl : IUnitTreeServices
    {
        private readonly IUnitTreeRepository m_repository;

        public UnitTreeServicesImpl(IUnitTreeRepository a_repository)
        {
            m_repository = a_repository;
        }

        /// <summary>
        /// Get a hierarchy by id
        /// </summary>
        /// <param name="a_id">The id of the hierarchy to get</param>
        /// <returns>The requested hierarchy if found</returns>
        public HierarchyDT GetHierarchyById(int a_id)
        {
            // Unlike the person tree lookup, a missing unit tree raises no event and an empty tree
            // is not reported.
            UnitHierarchy unitTree = DataContext.Current().GetById<UnitHierarchy>(a_id);

            if (unitTree != null)
            {
                return new HierarchyDT(unitTree);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get an item from a hierarchy by its internal ID, unique ID, or primary ID.
        /// The method searches in the order of internal ID first, then unique ID, and finally primary ID.
        /// </summary>
        /// <param name="a_id">The id of the hierarchy</param>
        /// <param name="a_item">The internal ID of the hierarchy element</param>
        /// <param name="a_primaryId">The primary ID of the hierarchy element</param>
        /// <param name="a_guid">The unique ID of the hierarchy element</param>
        /// <returns>Hierarchy element if found, null otherwise</returns>
        public HierarchyItemDT GetHierarchyItem(int a_id, int? a_item, string a_primaryId, Guid? a_guid)
        {
            // With no usable identifier the repository is never called and the result is null.
            if (ValidateIds(a_item, a_primaryId, a_guid))
            {
                // The repository decides how the three identifiers combine when more than one is
                // given.
                Unit item = m_repository.FindByParameters(a_item, a_primaryId, a_guid);

                if (item != null)
                {
                    // Only a unit with a superior relation in hierarchy a_id is returned; if the
                    // unit exists but sits in another hierarchy, the result is null.
                    Relation<Unit> subordinate = item.Superiors.Where(x => x.Hierarchy.Id == a_id).FirstOrDefault();
                    if (subordinate != null)
                    {
                        // A fresh HierarchyDT is built for the relation's hierarchy, and this also
                        // converts all of its roots before the requested item is made.
                        return new HierarchyItemDT(new HierarchyDT((UnitHierarchy)subordinate.Hierarchy), subordinate.Slave, subordinate.Slave.Subordinates);
                    }
                }
            }
            return null;
        }

        private static bool ValidateIds(int? a_id, string a_primaryId, Guid? a_guid)
        {
            // For example, (null, "", null) gives false, while (null, "", some Guid) or (5, null,
            // null) gives true; an empty primary id counts as missing.
            return a_id.HasValue || !string.IsNullOrEmpty(a_primaryId) || a_guid.HasValue;
        }
    }
}
