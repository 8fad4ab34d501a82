namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has become root
	/// </summary>
	public class UnitMakeRootEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Carries the hierarchy in which the unit became a root.
		/// </summary>
		public UnitMakeRootEvent(Unit a_source, UnitHierarchy a_hierarchy) : base(a_source)
		{
			Hierarchy = a_hierarchy;
		}

		public UnitHierarchy Hierarchy { get; set; }
	}
}
