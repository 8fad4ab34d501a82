/*
 * Extends IEvents with the handler-to-control assignments that take the place of its obsolete
 * Handlers array.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IHandlerControlAssignments : IEvents
    {
        HandlerControlAssignment[] HandlerControlAssignments { get; }
    }
}
