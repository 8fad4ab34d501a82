/*
 * Derives from Exception, so it can be thrown carrying the UnitType.
 */
namespace Hierarchy.DomainModel.Events.UnitTypeEvents
{
	public class UnitTypeHasDuplicateSymbolEvent : BaseExceptionEvent<UnitType>
	{
		public UnitTypeHasDuplicateSymbolEvent(UnitType a_source) : base(a_source) { }
	}
}
