namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has empty city property
	/// </summary>
	public class UnitHasEmptyCityEvent : BaseExceptionEvent<Unit>
	{
		/// <summary>
		/// Thrown when a unit has an empty city.
		/// </summary>
		public UnitHasEmptyCityEvent(Unit a_unit) : base(a_unit) { }
	}
}
