namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has detached
	/// </summary>
	public class UnitDetachEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Carries the hierarchy the unit was detached from.
		/// </summary>
		public UnitDetachEvent(Unit a_source, UnitHierarchy a_hierarchy) : base(a_source)
		{
			Hierarchy = a_hierarchy;
		}
		public UnitHierarchy Hierarchy { get; set; }
	}
}
