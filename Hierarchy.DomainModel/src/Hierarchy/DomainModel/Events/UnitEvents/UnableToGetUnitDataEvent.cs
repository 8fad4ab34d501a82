namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit data could not be obtained
	/// </summary>
	public class UnableToGetUnitDataEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a unit's data could not be obtained.
		/// </summary>
		public UnableToGetUnitDataEvent(Unit a_unit) : base(a_unit) { }
	}
}
