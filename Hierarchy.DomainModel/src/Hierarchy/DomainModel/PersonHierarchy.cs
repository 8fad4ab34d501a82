/*
 * Hierarchy of Person elements. Its CreateHierarchyRelation builds a HierarchyPersonRelation with
 * this hierarchy as Slave, so SetSuperior hangs it beneath a Person of the parent hierarchy.
 */
namespace Hierarchy.DomainModel
{
    public class PersonHierarchy : Hierarchy<Person>
    {
        #region ctor

        public PersonHierarchy()
            : base()
        {
        }
        public PersonHierarchy(string a_name)
            : base(a_name)
        {
        }

        protected PersonHierarchy(int a_id, string a_name)
            : base(a_id, a_name)
        {

        }
        #endregion

        protected override HierarchyRelation<Person> CreateHierarchyRelation(Hierarchy<Person> a_hierarchy, Person a_superior)
        {
            return new HierarchyPersonRelation(a_hierarchy, a_superior, this);
        }
    }
}
