/*
 * Plain event, not an exception, whose EventSource is a UnitType.
 */
namespace Hierarchy.DomainModel.Events.UnitTypeEvents
{
	public class UnitTypeDefinedEvent : BaseEvent<UnitType>
	{
		public UnitTypeDefinedEvent(UnitType a_source) : base(a_source) { }
	}
}
