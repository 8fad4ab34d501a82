namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Activate instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchyActivateEvent : BaseEvent<UnitHierarchy>
	{
		/// <summary>
		/// Raised when a unit hierarchy is switched to active.
		/// </summary>
		public UnitHierarchyActivateEvent(UnitHierarchy a_hierarchy) : base(a_hierarchy) { }
	}
}
