/*
 * Turns domain hierarchy elements and subhierarchies into HierarchyItemDT objects. Only relations
 * whose Hierarchy.Id equals the id of the target HierarchyDT are kept, because an element can
 * belong to several hierarchies. The first overload maps one element with its superior and a child
 * count. The second maps a subhierarchy the same way but counts its roots. The third builds the
 * HierarchyDT through HierarchyDTFactory, then expands the element's children by calling Create
 * for each related Slave.
 */
using System.Collections.Generic;
using System.Linq;

using Hierarchy.DomainModel;


using DT = Hierarchy.ServiceLayer;

namespace Hierarchy.ServiceLayer.Utils
{
    /// <summary>
    /// Prispieva k lepsej manipulacii s generickymi DTs
    /// </summary>        
    public sealed class HierarchyItemDTFactory
    {
        #region Constructors

        /// <summary>
        /// Private constructor, pri typizovani zabran tvorbe objektu!
        /// </summary>
        private HierarchyItemDTFactory()
        {
        }

        #endregion Constructors

        #region Public interface

        /// <summary>
        /// Hlavna metoda sluziaca na tvorbu DT.
        /// </summary>
        /// <param name="a_hierarchy">Hierarchia</param>
        /// <param name="a_item">Prvok hierarchie</param>
        /// <returns>DT prvku hierarchie</returns>
        public static DT.HierarchyItemDT Create<T>(DT.HierarchyDT a_hierarchy, T a_item) where T : HierarchyElement<T>
        {
            DT.HierarchyItemDT result = new DT.HierarchyItemDT()
                .SetObjectInfo(a_item)
                .SetItemHierarchy(a_hierarchy);

            /// Hierarchy Superior
            Relation<T> superior = a_item.Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();
            // Only the first superior relation in this hierarchy is used; if there is none, or its
            // Master is null, Superior stays null. The superior DT is shallow: it gets no superior
            // or child count of its own.
            if (superior != null && superior.Master != null)
                result.Superior = new HierarchyItemDT()
                    .SetObjectInfo(superior.Master)
                    .SetItemHierarchy(a_hierarchy);

            // Example: two subordinate relations and one subhierarchy in this hierarchy, plus
            // three relations in other hierarchies, give a count of 3.
            result.SubordinatesCount = a_item.Subordinates.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Count() +
                                        a_item.Subhierarchies.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Count();

            return result;
        }

        public static HierarchyItemDT Create<T>(HierarchyDT a_hierarchy, Hierarchy<T> a_item) where T : HierarchyElement<T>
        {
            HierarchyItemDT result = new HierarchyItemDT()
                .SetObjectInfo(a_item)
                .SetItemHierarchy(a_hierarchy);

            /// Hierarchy Superior
            HierarchyRelation<T> superior = a_item.Superiors.Where(x => x.Hierarchy.Id == a_hierarchy.Id).FirstOrDefault();
            if (superior != null && superior.Master != null)
                result.Superior = new HierarchyItemDT()
                    .SetObjectInfo(superior.Master)
                    .SetItemHierarchy(a_hierarchy);

            // Counts all Roots of the subhierarchy, with no filter by hierarchy id.
            result.SubordinatesCount = a_item.Roots.Count;

            return result;
        }

        /// <summary>
        /// Hlavna metoda sluziaca na tvorbu DT.
        /// </summary>
        /// <param name="a_hierarchy">Hierarchia</param>
        /// <param name="a_item">Prvok hierarchie</param>
        /// <returns>DT prvku hierarchie</returns>
        public static HierarchyItemDT Create<T>(Hierarchy<T> a_hierarchy, T a_item, IEnumerable<Relation<T>> a_subordinates) where T : HierarchyElement<T>
        {
            var hierarchyDT = HierarchyDTFactory.Create(a_hierarchy);

            DT.HierarchyItemDT result = Create(hierarchyDT, a_item);
            // Each child goes through Create again, so it carries its own Superior and child
            // count. Only the subordinates passed in are used here, not a_item.Subordinates.
            List<HierarchyItemDT> subordinates = a_subordinates.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Select(x => Create(hierarchyDT, x.Slave)).ToList();
            var hierarchies = a_item.Subhierarchies.Where(x => x.Hierarchy.Id == a_hierarchy.Id).Select(x => Create(hierarchyDT, x.Slave)).ToList();
            result.Subordinates = subordinates;
            // Subhierarchies are appended after the regular subordinates, so they always come last
            // in the list.
            foreach (var hierarchy in hierarchies)
            {
                result.Subordinates.Add(hierarchy);
            }

            // Replaces the count set by the Create call above with the size of the built list; for
            // example, 2 passed subordinates plus 1 subhierarchy give 3.
            result.SubordinatesCount = result.Subordinates.Count;

            return result;
        }

        #endregion Public interface
    }
}
