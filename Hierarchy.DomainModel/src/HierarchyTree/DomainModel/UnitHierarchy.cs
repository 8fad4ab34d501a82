using System;

namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Unit hierarchy item used in unit tree
	/// </summary>
    public class UnitHierarchy : Hierarchy<Unit>
	{
        public virtual Guid UniqueId { get; protected set; }

        /// <summary>
        /// UniqueId stays empty here until it is loaded from storage.
        /// </summary>
        public UnitHierarchy()
        {}
    }
}
