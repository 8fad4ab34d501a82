/*
 * Links a master Person to a slave Person within one person hierarchy, adding nothing to Relation.
 */
namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// PersonRelation item
	/// </summary>
	public class PersonRelation : Relation<Person>
	{
		protected PersonRelation() { }

        public PersonRelation(Hierarchy<Person> a_hierarchy, Person a_master, Person a_slave) : base(a_hierarchy, a_master, a_slave)
		{
		}
    }
}
