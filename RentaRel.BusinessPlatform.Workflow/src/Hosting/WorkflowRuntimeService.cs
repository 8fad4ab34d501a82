using System;

namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// A service a workflow runtime is built with; it is attached to the runtime and reports its errors through
  /// <see cref="UnhandledException"/>.
  /// </summary>
  public abstract class WorkflowRuntimeService
  {
    /// <summary>
    /// Gets the runtime the service is attached to.
    /// </summary>
    protected IWorkflowRuntime Runtime { get; private set; }

    public event EventHandler<WorkflowInstanceExceptionEventArgs> UnhandledException;

    public void Attach(IWorkflowRuntime a_runtime)
    {
      Runtime = a_runtime;
    }

    protected void OnUnhandledException(WorkflowInstanceExceptionEventArgs a_args)
    {
      UnhandledException?.Invoke(this, a_args);
    }
  }
}
