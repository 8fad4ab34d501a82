namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Person hierarchy item used in person tree
	/// </summary>
    public class PersonHierarchy : Hierarchy<Person>
    {
        /// <summary>
        /// Both constructors are protected, so instances come only from subclasses or the
        /// persistence layer.
        /// </summary>
        protected PersonHierarchy(){}

        protected PersonHierarchy(string a_name) : base(a_name)
        {}
    }
}
