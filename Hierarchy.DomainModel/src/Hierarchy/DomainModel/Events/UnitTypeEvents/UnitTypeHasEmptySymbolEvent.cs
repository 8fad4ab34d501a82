/*
 * Derives from Exception, so it can be thrown carrying the UnitType.
 */
namespace Hierarchy.DomainModel.Events.UnitTypeEvents
{
	public class UnitTypeHasEmptySymbolEvent : BaseExceptionEvent<UnitType>
	{
		public UnitTypeHasEmptySymbolEvent(UnitType a_source) : base(a_source) { }
	}
}
