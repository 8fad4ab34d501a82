namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has defined
	/// </summary>
	public class UnitDefinedEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a new unit has been defined.
		/// </summary>
		public UnitDefinedEvent(Unit a_unit) : base(a_unit) { }
	}
}
