/*
 * Derives from Exception, so it can be thrown carrying the UnitType.
 */
namespace Hierarchy.DomainModel.Events.UnitTypeEvents
{
	public class UnitTypeHasEmptyNameEvent : BaseExceptionEvent<UnitType>
	{
		public UnitTypeHasEmptyNameEvent(UnitType a_source) : base(a_source) { }
	}
}
