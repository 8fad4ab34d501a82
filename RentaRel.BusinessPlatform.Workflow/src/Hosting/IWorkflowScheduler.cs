using System;

namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// Runs the work of workflow instances.
  /// </summary>
  public interface IWorkflowScheduler
  {
    void Schedule(Action a_callback, Guid a_workflowInstanceId);
  }
}
