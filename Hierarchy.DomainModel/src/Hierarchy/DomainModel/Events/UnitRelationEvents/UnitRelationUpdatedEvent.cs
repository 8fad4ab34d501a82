/*
 * Plain event, not an exception, that carries a UnitRelation as EventSource.
 */
namespace Hierarchy.DomainModel.Events.UnitRelationEvents
{
	public class UnitRelationUpdatedEvent : BaseEvent<UnitRelation>
	{
		public UnitRelationUpdatedEvent(UnitRelation a_unitRelation) : base(a_unitRelation) { }
	}
}
