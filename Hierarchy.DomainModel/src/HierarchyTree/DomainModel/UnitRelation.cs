namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Unit relation item used in unit tree
	/// </summary>
	public class UnitRelation : Relation<Unit>
	{
		protected UnitRelation(){}

		/// <summary>
		/// Only passes the hierarchy and both ends to the base; no extra state.
		/// </summary>
		public UnitRelation(Hierarchy<Unit> a_hierarchy, Unit a_master, Unit a_slave) : base(a_hierarchy, a_master, a_slave)
		{
		}
    }
}
