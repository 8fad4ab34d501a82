namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has empty name property
	/// </summary>
	public class UnitHasEmptyNameEvent : BaseExceptionEvent<Unit>
	{
		/// <summary>
		/// Thrown when a unit has an empty name.
		/// </summary>
		public UnitHasEmptyNameEvent(Unit a_unit) : base(a_unit){}
	}
}
