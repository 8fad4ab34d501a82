namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has modified
	/// </summary>
	public class UnitUpdateEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised after a unit's fields have changed.
		/// </summary>
		public UnitUpdateEvent(Unit a_unit) : base(a_unit) { }
	}
}
