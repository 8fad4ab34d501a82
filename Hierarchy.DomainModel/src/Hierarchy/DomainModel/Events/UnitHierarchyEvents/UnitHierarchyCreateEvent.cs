namespace Hierarchy.DomainModel.Events.UnitHierarchyEvents
{
	/// <summary>
	/// Create instance of UnitHierarchy
	/// </summary>
	public class UnitHierarchyCreateEvent : BaseEvent<UnitHierarchy>
	{
		/// <summary>
		/// Raised when a new unit hierarchy has been created.
		/// </summary>
		public UnitHierarchyCreateEvent(UnitHierarchy a_hierarchy) : base(a_hierarchy) { }
	}
}
