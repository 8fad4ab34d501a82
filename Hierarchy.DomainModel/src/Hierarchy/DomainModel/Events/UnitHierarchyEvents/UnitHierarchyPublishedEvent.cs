namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Published instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchyPublishedEvent : BaseEvent<UnitHierarchy>
	{
		/// <summary>
		/// Raised when a unit hierarchy is marked as published state.
		/// </summary>
		public UnitHierarchyPublishedEvent(UnitHierarchy a_hierarchy) : base(a_hierarchy) { }
	}
}
