using System.Collections.Generic;
using System.Linq;

using Hierarchy.DomainModel;

namespace Hierarchy.ServiceLayer.Utils
{
    /// <summary>
    /// Prispieva k lepsej manipulacii s generickymi DTs
    /// </summary>        
    public sealed class HierarchyDTFactory
    {
        #region Constructors

        /// <summary>
        /// Private constructor, pri typizovani zabran tvorbe objektu!
        /// </summary>
        private HierarchyDTFactory()
        {
        }

        #endregion Constructors

        #region Public interface

        /// <summary>
        /// Vytvari HierarchyDT.
        /// </summary>
        /// <param name="a_hierarchy">Hierarchia, z ktorej sa bude vytvarat DT</param>
        /// <returns>DT s prvymi prvkami hierarchie</returns>
        public static HierarchyDT Create<T>(Hierarchy<T> a_hierarchy) where T : HierarchyElement<T>
        {
            // Copies the scalar fields first, because the root filter below compares against
            // hierarchy.Id.
            HierarchyDT hierarchy = new HierarchyDT()
            {
                Activated = a_hierarchy.Activated,
                Id = a_hierarchy.Id,
                Name = a_hierarchy.Name,
                Published = a_hierarchy.Published
            };

            // Vytiahnuc prvky hierarchie
            IEnumerable<Relation<T>> roots = a_hierarchy.Roots.Where(x => x.Hierarchy.Id == hierarchy.Id);
            // Keeps only root relations belonging to this hierarchy. Each item DT carries its
            // superior and a subordinate count but not the full subtree. A null Roots throws.
            hierarchy.Roots = roots.Select(x => HierarchyItemDTFactory.Create(hierarchy, x.Slave)).ToList();

            return hierarchy;
        }
        #endregion Public interface
    }
}
