/*
 * Links a master Unit to a slave Unit within a unit hierarchy, adding nothing to Relation.
 */
namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// UnitRelation item
	/// </summary>
	public class UnitRelation : Relation<Unit>
	{
		protected UnitRelation() { }

        public UnitRelation(Hierarchy<Unit> a_hierarchy, Unit a_master, Unit a_slave) : base(a_hierarchy, a_master, a_slave)
		{
		}
    }
}
