namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has empty type property
	/// </summary>
	public class UnitHasEmptyTypeEvent : BaseExceptionEvent<Unit>
	{
		/// <summary>
		/// Thrown when a unit has no unit type.
		/// </summary>
		public UnitHasEmptyTypeEvent(Unit a_unit) : base(a_unit){}
	}
}
