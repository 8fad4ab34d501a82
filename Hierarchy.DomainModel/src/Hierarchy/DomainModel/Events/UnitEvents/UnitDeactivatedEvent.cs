namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Deactivate instance of Unit
	/// </summary>
	public class UnitDeactivatedEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a unit is switched to inactive.
		/// </summary>
		public UnitDeactivatedEvent(Unit a_unit) : base(a_unit){}
	}
}
