namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Activate instance of Unit
	/// </summary>
	public class UnitActivatedEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a unit is switched to active.
		/// </summary>
		public UnitActivatedEvent(Unit a_unit) : base(a_unit){}
	}
}
