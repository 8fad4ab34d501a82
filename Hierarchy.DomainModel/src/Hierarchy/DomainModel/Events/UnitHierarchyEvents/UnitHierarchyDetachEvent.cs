/*
 * Event object for a UnitHierarchy that stores its first argument as EventSource and a second
 * UnitHierarchy in a settable Hierarchy property.
 */
namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Detach instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchyDetachEvent : BaseEvent<UnitHierarchy>
	{
		public UnitHierarchyDetachEvent(UnitHierarchy a_source, UnitHierarchy a_hierarchy) : base(a_source)
		{
			Hierarchy = a_hierarchy;
		}
		public UnitHierarchy Hierarchy { get; set; }
	}
}
