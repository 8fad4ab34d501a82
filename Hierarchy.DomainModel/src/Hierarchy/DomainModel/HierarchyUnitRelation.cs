/*
 * Concrete HierarchyRelation for Unit hierarchies, placing one hierarchy as Slave beneath a Unit
 * of a parent hierarchy.
 */
namespace Hierarchy.DomainModel
{
    public class HierarchyUnitRelation : HierarchyRelation<Unit>
    {
        #region ctor

        public HierarchyUnitRelation()
        {
        }

        public HierarchyUnitRelation(Hierarchy<Unit> a_hierarchy, Unit a_master, Hierarchy<Unit> a_slave)
            : base(a_hierarchy, a_master, a_slave)
        {
        }
        #endregion



    }
}
