/*
 * Persistence service that also subscribes to events; user updates and clears return a bool, and
 * GetTicket also yields user id, status and next timer as out values.
 */
using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
  public interface IExtendedPersistenceService : IPersistenceService, IEventSubscriber
  {
    bool UpdateUser(Ticket a_ticket, string a_decisionMakerId, string a_userId, bool? a_reassign);
    bool ClearUser(Ticket a_ticket, string a_decisionMakerId);
    Ticket GetTicket(out string a_userId, out ExecutionStatus a_status, out DateTime? a_nextTimer);
  }
}
