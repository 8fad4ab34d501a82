namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has published
	/// </summary>
	public class UnitPublishedEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a unit is marked as published.
		/// </summary>
		public UnitPublishedEvent(Unit a_unit) : base(a_unit) { }
	}
}
