namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Unpublished instance of Unit
	/// </summary>
	public class UnitUnpublishedEvent : BaseEvent<Unit>
	{
		/// <summary>
		/// Raised when a unit's published flag is cleared.
		/// </summary>
		public UnitUnpublishedEvent(Unit a_unit) : base(a_unit) { }
	}
}
