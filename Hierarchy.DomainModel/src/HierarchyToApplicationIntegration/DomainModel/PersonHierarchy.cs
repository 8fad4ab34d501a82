/*
 * Concrete person hierarchy; the named constructor passes the name to the base, which creates
 * Roots.
 */
namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// PersonHierarchy item
	/// </summary>
    public class PersonHierarchy : Hierarchy<Person>
    {
        public PersonHierarchy() { }

        public PersonHierarchy(string a_name) : base(a_name)
        {
        }
    }
}
