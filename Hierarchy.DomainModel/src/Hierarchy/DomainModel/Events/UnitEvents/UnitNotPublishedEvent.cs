namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has unpublished
	/// </summary>
	public class UnitNotPublishedEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Reported when a unit is required to be published but is not.
		/// </summary>
		public UnitNotPublishedEvent(Unit a_unit) : base(a_unit) { }
	}
}
