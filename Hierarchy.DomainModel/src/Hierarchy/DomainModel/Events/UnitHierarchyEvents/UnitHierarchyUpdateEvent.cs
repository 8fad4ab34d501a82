namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Update instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchyUpdateEvent : BaseEvent<UnitHierarchy>
	{
		/// <summary>
		/// Raised after a unit hierarchy's data has changed.
		/// </summary>
		public UnitHierarchyUpdateEvent(UnitHierarchy a_hierarchy) : base(a_hierarchy) { }
	}
}
