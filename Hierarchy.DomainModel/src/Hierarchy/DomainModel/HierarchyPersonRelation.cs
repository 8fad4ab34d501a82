/*
 * Concrete HierarchyRelation placing a Person hierarchy, as Slave, beneath a Person;
 * PersonHierarchy.CreateHierarchyRelation constructs it.
 */
namespace Hierarchy.DomainModel
{
    public class HierarchyPersonRelation : HierarchyRelation<Person>
    {
        #region ctor

        public HierarchyPersonRelation()
        {
        }

        public HierarchyPersonRelation(Hierarchy<Person> a_hierarchy, Person a_master, Hierarchy<Person> a_slave)
            : base(a_hierarchy, a_master, a_slave)
        {
        }
        #endregion

        

    }
}
