/*
 * Concrete Relation between two Person objects in one hierarchy; MakeRoot creates it with a null
 * master.
 */
namespace Hierarchy.DomainModel
{
    public class PersonRelation : Relation<Person>
    {
        protected PersonRelation()
        {
            
        }

        #region Ctor
        public PersonRelation(Hierarchy<Person> a_hierarchy, Person a_master, Person a_slave)
            : base(a_hierarchy, a_master, a_slave)
        {
        }
        #endregion


    }
}
