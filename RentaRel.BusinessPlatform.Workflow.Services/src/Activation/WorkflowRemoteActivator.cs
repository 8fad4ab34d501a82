/*
 * Activates workflows by sending a TaskMessage of type WorkflowActivationRequest that wraps the
 * parameters in a WorkflowActivationRequestMessage. Both public methods go through a private
 * Activate that builds the message and takes the send step as a delegate. Activate sends with
 * SendMessage and maps three messaging exceptions to specific messages. ActivateAsync sends with
 * SendAsyncMessage and drops the result. Any send failure is wrapped in
 * WorkflowActivatorServiceException, logged and thrown. The returned Lazy reads state from the
 * instance information service only when its Value is read.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.BusinessPlatform.Workflow.Services.Activation.Messages;
  using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
  using RentaRel.Framework.Log;
  using RentaRel.BusinessPlatform.Workflow.Activities.Services;
  using RentaRel.WorkflowStateMachine;

  internal sealed class WorkflowRemoteActivator : IWorkflowActivator
  {
    private readonly IWorkflowInstanceInformation m_instanceInformationService;
    private readonly ITaskMessageService m_taskMessageService;

    public WorkflowRemoteActivator(ITaskMessageService a_taskMessageService, IWorkflowInstanceInformation a_instanceInformationService)
    {
      if (a_taskMessageService == null)
      {
        throw new ArgumentNullException("a_taskMessageService");
      }
      if (a_instanceInformationService == null)
      {
        throw new ArgumentNullException("a_instanceInformationService");
      }

      m_taskMessageService = a_taskMessageService;
      m_instanceInformationService = a_instanceInformationService;
    }

    /// <summary>
    /// Creates workflow using <see cref="IWorkflowInvoker"/>.
    /// 
    /// If remote workflow activator is set returns for given <see cref="WorkflowActivationParameters"/>.
    /// InProc workflow activator will return result immediately.
    /// </summary>
    public Lazy<IStateRepresentation> Activate(WorkflowActivationParameters a_activationParameters)
    {
      return Activate(a_activationParameters, SendActivationMessage);
    }

    /// <summary>
    /// Asynchroniously creates workflow using <see cref="IWorkflowInvoker"/>.
    /// 
    /// If remote workflow activator is set activation request message is sent.
    /// InProc workflow activator will send request to itself.
    /// </summary>
    public void ActivateAsync(WorkflowActivationParameters a_activationParameters)
    {
      // The Lazy returned by the private Activate is discarded, so no state lookup ever happens on
      // this path.
      Activate(a_activationParameters, SendActivationMessageAsync);
    }
    
    /// <summary>
    /// Shared by both public methods; only a_send differs, so message building and error wrapping
    /// stay identical.
    /// </summary>
    private Lazy<IStateRepresentation> Activate(WorkflowActivationParameters a_activationParameters, Action<TaskMessage, WorkflowActivationRequestMessage> a_send)
    {
      var activationRequestMessage =
        new WorkflowActivationRequestMessage
        {
          Parameters = a_activationParameters
        };

      try
      {
        // Priority, user id and instance id are copied from the parameters onto the task so the
        // receiving side can handle it without unpacking the object.
        var message = new TaskMessage
                      {
                        Object = activationRequestMessage,
                        Priority = activationRequestMessage.Parameters.Priority,
                        UserId = activationRequestMessage.Parameters.UserId,
                        WorkflowInstanceId = activationRequestMessage.Parameters.InstanceId,
                        TaskType = NLB.Clients.TaskType.WorkflowActivationRequest
                      };

        a_send(message, activationRequestMessage);

        return new Lazy<IStateRepresentation>(() => m_instanceInformationService.TryGetWorkflowState(a_activationParameters.InstanceId));
      }
      catch (Exception e)
      {
        // Exceptions already mapped in SendActivationMessage are wrapped again here, so the
        // specific one becomes the inner exception.
        var activationRequestException = 
          new WorkflowActivatorServiceException(
          "Error sending workflow activation request",
          activationRequestMessage.Parameters.InstanceId,
          activationRequestMessage.Parameters.VersionId,
          activationRequestMessage.Parameters.UserId,
          e);

        Logger.LogError(activationRequestException.Message, activationRequestException);

        throw activationRequestException;
      }
    }

    /// <summary>
    /// Only three messaging exception types get specific messages; others propagate to the caller's
    /// catch unchanged.
    /// </summary>
    private void SendActivationMessage(TaskMessage a_taskMessage, WorkflowActivationRequestMessage activationRequestMessage)
    {
      try
      {
        m_taskMessageService.SendMessage(a_taskMessage);
      }
      catch (NLB.Exceptions.TimeoutMessageException e)
      {
        // A timeout does not mean failure: the message says the workflow may still have been
        // created.
        throw new WorkflowActivatorServiceException("Activation timeout - workflow runtime did not respond, workflow might be created anyway", activationRequestMessage.Parameters.InstanceId, activationRequestMessage.Parameters.VersionId,activationRequestMessage.Parameters.UserId, e);
      }
      catch (NLB.Exceptions.InvalidTaskMessageException e)
      {
        throw new WorkflowActivatorServiceException("Error creating workflow: " + e.Message, activationRequestMessage.Parameters.InstanceId, activationRequestMessage.Parameters.VersionId,activationRequestMessage.Parameters.UserId, e);
      }
      catch (NLB.Exceptions.InvalidMessageTypeException e)
      {
        throw new WorkflowActivatorServiceException("Unknown error - workflow responed with unknown message", activationRequestMessage.Parameters.InstanceId, activationRequestMessage.Parameters.VersionId,activationRequestMessage.Parameters.UserId, e);
      }

    }

    /// <summary>
    /// No mapping is done here; any exception goes straight to the shared catch in Activate.
    /// </summary>
    private void SendActivationMessageAsync(TaskMessage a_taskMessage, WorkflowActivationRequestMessage activationRequestMessage)
    {
      m_taskMessageService.SendAsyncMessage(a_taskMessage);
    }
  }
}
