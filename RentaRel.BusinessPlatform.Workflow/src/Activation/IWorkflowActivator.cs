using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// Starts workflow instances.
  /// </summary>
  public interface IWorkflowActivator
  {
    /// <summary>
    /// Starts an instance; the state it reached is read when the result's value is asked for.
    /// </summary>
    Lazy<IStateRepresentation> Activate(WorkflowActivationParameters a_activationParameters);

    /// <summary>
    /// Starts an instance without waiting for it.
    /// </summary>
    void ActivateAsync(WorkflowActivationParameters a_activationParameters);
  }
}
