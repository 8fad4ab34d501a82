namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using System.Threading.Tasks;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.WorkflowStateMachine;

  /// <summary>
  /// Implements local workflow activator (used i.e. by workflow API).
  /// 
  /// Uses <see cref="IWorkflowCreateService"/> on <see cref="Activate"/> and <see cref="ActivateAsync"/>.
  /// </summary>
  internal sealed class WorkflowInProcActivator : IWorkflowActivator
  {
    private readonly IWorkflowActivationRequestPersister m_activationRequestPersister;
    private readonly IWorkflowCreateService m_createService;

    public WorkflowInProcActivator(
      IWorkflowActivationRequestPersister a_activationRequestPersister,
      IWorkflowCreateService a_createService)
    {
      if (a_activationRequestPersister == null)
      {
        throw new ArgumentNullException("a_activationRequestPersister");
      }

      if (a_createService == null)
      {
        throw new ArgumentNullException("a_createService");
      }

      m_activationRequestPersister = a_activationRequestPersister;
      m_createService = a_createService;
    }

    /// <summary>
    /// Creates workflow using <see cref="IWorkflowCreateService"/>.
    /// </summary>
    public Lazy<IStateRepresentation> Activate(WorkflowActivationParameters a_activationParameters)
    {
      // The request is saved before creation, so the create service can read its status.
      m_activationRequestPersister.Save(a_activationParameters);
      // No queue task is passed, so nothing is closed on completion or failure.
      return m_createService.CreateWorkflow(a_activationParameters, null);
    }

    /// <summary>
    /// Asynchroniously creates workflow using <see cref="IWorkflowCreateService"/>.
    /// </summary>
    public void ActivateAsync(WorkflowActivationParameters a_activationParameters)
    {
      // Fire-and-forget: the task is not awaited, and any exception it throws is not observed
      // here.
      Task.Run(() => Activate(a_activationParameters));
    }
  }
}
