/*
 * Processes task messages that carry a WorkflowActivationRequestMessage. It checks the instance
 * id, then records the request through the persister or reclaims it, and finally asks the create
 * service to build the workflow. Messages whose object is any other type are ignored. Failures
 * before creation are logged and rethrown. Failures during creation also pass the exception to
 * UpdateStatus before being logged and rethrown.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation.Handlers
{
  using System;
  using RentaRel.BusinessPlatform.Workflow.Services.Activation.Messages;
  using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
  using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
  using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
  using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
  using RentaRel.Framework.Data;
  using RentaRel.Framework.Log;

  internal sealed class WorkflowActivationRequestHandler : ITaskMessageHandler
  {
    private readonly IWorkflowActivationRequestPersister m_activationRequestPersister;
    private readonly IWorkflowCreateService m_createService;
    private readonly ITaskCloseService m_taskCloseService;

    public WorkflowActivationRequestHandler(
      IWorkflowCreateService a_createService, 
      IWorkflowActivationRequestPersister a_activationRequestPersister,
      ITaskCloseService a_taskCloseService)
    {
      m_createService = a_createService;
      m_activationRequestPersister = a_activationRequestPersister;
      m_taskCloseService = a_taskCloseService;
    }

    public void Handle(TaskMessage a_message)
    {
      var activationRequestMessage = a_message.Object as WorkflowActivationRequestMessage;
      // A message of another type returns without closing the task, leaving it to whatever else
      // handles it.
      if (activationRequestMessage == null) return;

      try
      {
        // An empty instance id closes the task as an error and returns, so neither the persister
        // nor the create service is reached.
        if (activationRequestMessage.Parameters.InstanceId == Guid.Empty)
        {
          var message = string.Format(WorkflowServices.ZadanieAktywacjiProcesuPosiadaNieprawidlowyIdentyfikatorInstancji0, activationRequestMessage.Parameters.InstanceId);

          m_taskCloseService.CloseErrorTask(a_message, message);

          return;
        }

        // Status decides the path: no stored status means a first delivery, so Save runs. New
        // means the request was saved but not yet started, so only UpdateOwner runs. Any other
        // status (Started, Error) closes the task as an error and stops.
        var status = m_activationRequestPersister.GetStatus(activationRequestMessage.Parameters.InstanceId);

        if (!status.HasValue)
        {
          m_activationRequestPersister.Save(activationRequestMessage.Parameters);
        }
        else
        {
          if (status.Value != WorkflowActivationStatus.New)
          {
            var message = string.Format(WorkflowServices.ZadanieAktywacjiProcesuOdentyfikatorzeInstancji0JuzIstniejeWBazieDanych, activationRequestMessage.Parameters.InstanceId);
            m_taskCloseService.CloseErrorTask(a_message, message);

            return;
          }

          m_activationRequestPersister.UpdateOwner(activationRequestMessage.Parameters.InstanceId);
        }
      }
      catch (Exception e)
      {
        Logger.LogFatal(string.Format(WorkflowServices.BladPodczasTworzeniaInstancjiProcesu0, activationRequestMessage.Parameters.InstanceId), e);
        throw;
      }

      // This second try is separate so that only failures from creation itself pass the exception
      // to UpdateStatus; errors from the checks above are only logged.
      try
      {
        using (SimpleDataContextManager.ContinueScoped())
        {
          m_createService.CreateWorkflow(activationRequestMessage.Parameters, a_message);
        }
      }
      catch (Exception e)
      {
        // The status is updated before logging and rethrowing, so the stored request reflects the
        // failure even though the exception propagates.
        m_activationRequestPersister.UpdateStatus(activationRequestMessage.Parameters.InstanceId, e);
        Logger.LogFatal(string.Format(WorkflowServices.BladPodczasTworzeniaInstancjiProcesu0, activationRequestMessage.Parameters.InstanceId), e);
        throw;
      }
    }
  }
}
