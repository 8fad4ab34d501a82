/*
 * Serves generic hierarchies of element type T to callers in the VIP_USER_EDT role. Each lookup
 * gets domain objects from a repository or from the ambient DataContext and turns them into
 * HierarchyDT or HierarchyItemDT objects. A list can then be flattened into a DataTable. A failed
 * single lookup raises DomainEvents.SearchError and returns null, so callers must handle null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using DataTableConverter;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using HierarchyToApplicationIntegration.DomainModel;
using HierarchyToApplicationIntegration.DomainModel.Events;
using HierarchyToApplicationIntegration.DomainModel.IRepositories;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;

namespace HierarchyToApplicationIntegration.ServiceLayer.Impl
{
    /// <summary>
    /// Class for services related to Hierarchy repository
    /// </summary>
    public class HierarchyServicesImpl<T> : IHierarchyServices<T> where T : HierarchyElement<T>
    {
        /// <summary>
        /// Repository used for the filtered and paged hierarchy search; lookup by id goes through
        /// DataContext.Current() instead.
        /// </summary>
        private readonly IHierarchyRepository m_hierarchy;
        /// <summary>
        /// Repository used to find the relation that places one element in one hierarchy.
        /// </summary>
        private readonly IRelationRepository m_relation;

        public HierarchyServicesImpl(IHierarchyRepository a_hierarchy, IRelationRepository a_relation)
        {
            m_hierarchy = a_hierarchy;
            m_relation = a_relation;
        }

        /// <summary>
        /// Converts every HierarchyDT of the list to a DataTable
        /// </summary>
        /// <param name="a_hierarchy">List of hierarchies</param>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTableHierarchies(IEnumerable<HierarchyDT> a_hierarchy)
        {
            // Each method demands, through PrincipalPermission, that the current principal is in
            // the VIP_USER_EDT role, and a SecurityException is thrown before the body runs
            // otherwise. Here the sequence goes to DataTableConverter as given and is not filtered
            // or copied first.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_hierarchy);
        }

        /// <summary>
        /// Find hierarchies by name and / or activated status
        /// </summary>
        /// <param name="a_name">Name of the searching hierarchy</param>
        /// <param name="a_activated">Activation status of the searching hierarchy</param>
        /// <param name="a_start">Start record</param>
        /// <param name="a_records">Number of records</param>
        /// <param name="a_strSortBy">Property to be sorted by</param>
        /// <param name="a_bAscending">Indicates whether the sorting should be ascending or not</param>
        /// <param name="a_totalCount">Result of the total database hit count before paging</param>
        /// <returns>List of hierarchies by name and / or activated status</returns>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<HierarchyDT> GetHierarchiesByParameters(string a_name, bool? a_activated, int? a_start,
            int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            // Filtering, sorting and paging are left to the repository, which also fills
            // a_totalCount with the count before paging. For example, a_start 20 and a_records 10
            // over 45 matches returns at most 10 hierarchies and sets the count to 45.
            var hierarchies = m_hierarchy.FindByParameters<Hierarchy<T>>(a_name, a_activated, a_start, a_records,
                                                                 a_strSortBy,
                                                                 a_bAscending, out a_totalCount);

            // ToList builds every transfer object now, so the caller gets a finished list rather
            // than a deferred query over the repository result.
            return hierarchies.Select(x =>  HierarchyDT.CreateInstance(x)).ToList();
        }

        /// <summary>
        /// Get single hierarchy by id
        /// </summary>
        /// <param name="a_id">Id of the hierarchy to find</param>
        /// <returns>Hierarchy</returns>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public HierarchyDT GetHierarchyById(int a_id)
        {
            // The ambient data context is used here, not the injected repository, so this call
            // depends on DataContext.Current() being set up for the calling thread or request.
            Hierarchy<T> result = DataContext.Current().GetById<Hierarchy<T>>(a_id);
            if (result != null)
            {
                return HierarchyDT.CreateInstance(result);
            }

            // A missing id is reported through the SearchError event as well as through the null
            // return.
            DomainEvents.SearchError.Raise();
            return null;
        }

        /// <summary>
        /// Get single hierarchy items by id
        /// </summary>
        /// <param name="a_id">Id of the hierarchy to find</param>
        /// <param name="a_item">Id of the hierarchy element to find</param>
        /// <returns>Hierarchy</returns>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public HierarchyItemDT GetHierarchyItem(int a_id, int a_item)
        {
            // The relation is found by hierarchy id plus element id, so an element that exists but
            // is not placed in hierarchy a_id gives null.
            Relation<T> result = m_relation.FindByParameters<Relation<T>>(a_id, a_item);

            if (result != null)
            {
                // The relation's own hierarchy is converted first and used as the parent context,
                // then the element on the slave side of the relation is built together with its
                // subordinate relations.
                return HierarchyItemDT.CreateInstance(HierarchyDT.CreateInstance(result.Hierarchy), result.Slave, result.Slave.Subordinates);
            }

            DomainEvents.SearchError.Raise();
            return null;
        }
    }
}
