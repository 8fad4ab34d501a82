/*
 * Serializable task kinds without explicit numbers, so values follow declaration order:
 * WorkflowActivationRequest is 0 and TimerExpired is 11; reordering changes them.
 */
using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
  [Serializable]
  public enum TaskType
  {
    WorkflowActivationRequest,
    WorkflowUserActionRequest,
    AbortWorkflowInstance,
    StopWorkflowInstance,
    RestartWorkflowInstance,
    UpdateRestartWorkflowInstance,
    ResumeWorkflowInstanceAt,
    UpdateResumeWorkflowInstanceAt,
    ResumeWorkflowInstance,
    UpdateResumeWorkflowInstance,
    DestroyWorkflowInstance,
    TimerExpired
  }
}
