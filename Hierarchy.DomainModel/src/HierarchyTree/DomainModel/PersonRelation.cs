namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Person relation item used in person tree
	/// </summary>
    public class PersonRelation : Relation<Person>
	{
		/// <summary>
		/// The parameterless constructor is for persistence only; code builds relations with the
		/// public constructor.
		/// </summary>
		protected PersonRelation(){}

		public PersonRelation(Hierarchy<Person> a_hierarchy, Person a_master, Person a_slave) : base(a_hierarchy, a_master, a_slave)
		{
		}

    }
}
