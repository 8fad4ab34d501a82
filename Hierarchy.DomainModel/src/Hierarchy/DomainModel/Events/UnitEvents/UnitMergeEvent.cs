namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has merged
	/// </summary>
	public class UnitMergeEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a unit has been merged into another.
		/// </summary>
		public UnitMergeEvent(Unit a_unit) : base(a_unit) { }
	}
}
