namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Person item used in hierarchy
	/// </summary>
	public class Person : HierarchyElement<Person>
	{
        /// <summary>
        /// Person carries only names; its place in a tree is held by relations.
        /// </summary>
        public virtual string FirstName { get; protected set; }
		public virtual string LastName { get; protected set; }
	}
}
