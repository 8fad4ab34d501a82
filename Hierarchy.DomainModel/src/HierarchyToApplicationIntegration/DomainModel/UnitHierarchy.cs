/*
 * Concrete unit hierarchy; the named constructor lets the base create the Roots list.
 */
namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// UnitHierarchy item
	/// </summary>
    public class UnitHierarchy : Hierarchy<Unit>
	{
        public UnitHierarchy() { }

        public UnitHierarchy(string a_name) : base(a_name)
        {
        }
    }
}
