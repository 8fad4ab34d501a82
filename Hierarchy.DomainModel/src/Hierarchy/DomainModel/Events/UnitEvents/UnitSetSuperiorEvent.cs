namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has set superior unit
	/// </summary>
	public class UnitSetSuperiorEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Carries the hierarchy and the new superior unit that was set.
		/// </summary>
		public UnitSetSuperiorEvent(Unit a_source, UnitHierarchy a_hierarchy, Unit a_superior) : base(a_source)
		{
			Hierarchy = a_hierarchy;
			Superior = a_superior;
		}

		public UnitHierarchy Hierarchy { get; set; }
		public Unit Superior { get; set; }
	}
}
