namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using System.Collections.Generic;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.VersionServer;
  using RentaRel.WorkflowStateMachine;

  /// <summary>
  /// Workflow activator which chooses workflow activator on the 
  /// fly basing on <see cref="WorkflowInvokeType"/> and previously registered activators.
  /// </summary>
  internal sealed class WorkflowCompositeActivator : IWorkflowActivator
  {
    private readonly IVersionServerService m_versionServerService;
    private readonly IDictionary<Tuple<WorkflowInvokeType, string>, IWorkflowActivator> m_activators;

    public WorkflowCompositeActivator(IVersionServerService a_versionServerService, IDictionary<Tuple<WorkflowInvokeType, string>, IWorkflowActivator> a_activators)
    {
      if (a_versionServerService == null)
      {
        throw new ArgumentNullException("a_versionServerService");
      }

      if (a_activators == null)
      {
        throw new ArgumentNullException("a_activators");
      }

      m_versionServerService = a_versionServerService;
      m_activators = a_activators;
    }

    /// <summary>
    /// Creates workflow using <see cref="IWorkflowInvoker"/>.
    /// 
    /// If remote workflow activator is set returns for given <see cref="WorkflowActivationParameters"/>.
    /// InProc workflow activator will return result immediately.
    /// </summary>
    public Lazy<IStateRepresentation> Activate(WorkflowActivationParameters a_activationParameters)
    {
      return GetActivator(a_activationParameters).Activate(a_activationParameters);
    }

    /// <summary>
    /// The activator is chosen by the pair of invoke type and the version type of the definition
    /// version. Only pairs registered at construction are supported.
    /// </summary>
    private IWorkflowActivator GetActivator(WorkflowActivationParameters a_activationParameters)
    {
      // The version server is called on every activation, with no caching here.
      var versionType = m_versionServerService.GetVersionType(a_activationParameters.VersionId);
      IWorkflowActivator activator;

      if (m_activators.TryGetValue(Tuple.Create(a_activationParameters.InvokeType, versionType), out activator))
        return activator;

      // An unregistered pair fails with both parts in the message, in the form "versionType @
      // invokeType".
      throw new NotSupportedException(string.Format("{0} @ {1}", versionType, a_activationParameters.InvokeType));
    }

    /// <summary>
    /// Asynchroniously creates workflow using <see cref="IWorkflowInvoker"/>.
    /// 
    /// If remote workflow activator is set activation request message is sent.
    /// InProc workflow activator will send request to itself.
    /// </summary>
    public void ActivateAsync(WorkflowActivationParameters a_activationParameters)
    {
      GetActivator(a_activationParameters).ActivateAsync(a_activationParameters);
    }
  }
}
