using System;

namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// Names the instance an event is about.
  /// </summary>
  public class WorkflowInstanceEventArgs : EventArgs
  {
    public WorkflowInstanceEventArgs(Guid a_instanceId)
    {
      InstanceId = a_instanceId;
    }

    public Guid InstanceId { get; }
  }

  /// <summary>
  /// Names the instance an error was raised in, and the error.
  /// </summary>
  public class WorkflowInstanceExceptionEventArgs : WorkflowInstanceEventArgs
  {
    public WorkflowInstanceExceptionEventArgs(Guid a_instanceId, Exception a_exception)
      : base(a_instanceId)
    {
      Exception = a_exception;
    }

    public Exception Exception { get; }
  }
}
