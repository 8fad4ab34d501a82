/*
 * Plain event, not an exception, whose EventSource is a UnitType.
 */
namespace Hierarchy.DomainModel.Events.UnitTypeEvents
{
	public class UnitTypeUpdatedEvent : BaseEvent<UnitType>
	{
		public UnitTypeUpdatedEvent(UnitType a_source) : base(a_source) { }
	}
}
