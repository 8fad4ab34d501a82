using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// Runs workflow instances in this process: starts them and continues them, each on the runtime's scheduler.
  /// </summary>
  public interface IWorkflowRuntime : IServiceProvider, IDisposable
  {
    /// <summary>
    /// Gets the runtime's id; it owns the instances it runs.
    /// </summary>
    Guid Id { get; }

    WorkflowRuntimeState State { get; }

    /// <summary>
    /// Gets the instances loaded now.
    /// </summary>
    IEnumerable<IWorkflowInstanceInfo> LoadedInstances { get; }

    void StartRuntime();

    void StopRuntime();

    void StartWorkflow(WorkflowActivationParameters a_activationParameters, Func<Exception, bool> a_onExceptionCallback);

    /// <summary>
    /// Continues an instance with a trigger; the callbacks get the state reached, or the error (returning true when
    /// the error was dealt with).
    /// </summary>
    void ContinueWorkflow(Guid a_instanceId, ITrigger a_trigger, string a_userId, Action<IStateRepresentation> a_onSuccessCallback = null, Func<Exception, bool> a_onExceptionCallback = null);

    void AbortWorkflow(Guid a_instanceId);

    event EventHandler<EventArgs> Started;

    event EventHandler<EventArgs> Stopped;

    event EventHandler<WorkflowInstanceEventArgs> WorkflowLoaded;

    event EventHandler<WorkflowInstanceEventArgs> WorkflowUnloaded;

    event EventHandler<WorkflowInstanceExceptionEventArgs> UnhandledException;

    event EventHandler<WorkflowInstanceExceptionEventArgs> HandledException;
  }
}
