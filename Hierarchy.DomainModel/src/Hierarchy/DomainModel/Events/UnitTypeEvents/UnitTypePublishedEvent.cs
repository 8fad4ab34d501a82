/*
 * Plain event, not an exception, whose EventSource is a UnitType.
 */
namespace Hierarchy.DomainModel.Events.UnitTypeEvents
{
	public class UnitTypePublishedEvent : BaseEvent<UnitType>
	{
		public UnitTypePublishedEvent(UnitType a_unit) : base(a_unit) { }
	}
}
