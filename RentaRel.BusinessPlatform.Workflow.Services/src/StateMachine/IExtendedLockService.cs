/*
 * Lock service that also subscribes to events and adds a parameterless SetExceptionHandledStatus.
 */
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
  public interface IExtendedLockService : ILockService, IEventSubscriber
  {
    void SetExceptionHandledStatus();
  }
}
