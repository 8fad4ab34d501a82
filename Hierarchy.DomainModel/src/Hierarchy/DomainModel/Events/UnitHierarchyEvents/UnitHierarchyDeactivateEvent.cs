namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Deactivate instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchyDeactivateEvent : BaseEvent<UnitHierarchy>
	{
		/// <summary>
		/// Raised when a unit hierarchy is switched to inactive state.
		/// </summary>
		public UnitHierarchyDeactivateEvent(UnitHierarchy a_hierarchy) : base(a_hierarchy) { }
	}
}
