/*
 * Turns a user action on a workflow instance into a task message and hands it to the task message
 * service, either waiting for the send or sending it in the background. Both public paths build
 * the same request in the private SendUserAction overload, which wraps any failure of building or
 * sending in HandlingWorkflowUserActionException. The waiting path sends at normal priority and
 * returns a lazy state lookup. The background path sends at background priority and returns
 * nothing.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal sealed class WorkflowRemoteUserAction : WorkflowUserActionBase
	{
		private readonly ITaskMessageService m_taskMessageService;
		private readonly IWorkflowInstanceInformation m_instanceInformationService;

		public WorkflowRemoteUserAction(ITaskMessageService a_taskMessageService, IWorkflowInstanceInformation a_instanceInformationService, IWorkflowServicesConfiguration a_servicesConfiguration)
			: base(a_servicesConfiguration)
		{
			m_taskMessageService = a_taskMessageService;
			m_instanceInformationService = a_instanceInformationService;
		}

		public override Lazy<IStateRepresentation> SendUserAction(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId)
		{
			SendUserAction(
				a_instanceId, a_ticket, a_actionCode, a_userId, new Action<TaskMessage>(
					a_taskMessage =>
					{
						// Maps the three messaging exceptions to typed user action exceptions that
						// carry the instance id, ticket, action code and user. This lambda runs
						// inside the try of the private SendUserAction, so the typed exceptions,
						// like any other exception from SendMessage, reach the caller as the inner
						// exception of HandlingWorkflowUserActionException.
						try
						{
							m_taskMessageService.SendMessage(a_taskMessage);
						}
						catch (TimeoutMessageException ex)
						{
							throw new TimeoutWorkflowUserActionException(
								"User action timeout - workflow runtime did not respond for 1,5 minutes",
								a_taskMessage.WorkflowInstanceId,
								a_ticket,
								a_actionCode,
								a_userId,
								ex);
						}
						catch (InvalidTaskMessageException ex)
						{
							throw new NotPerformedWorkflowUserActionException(
								ex.Message,
								a_taskMessage.WorkflowInstanceId,
								a_ticket,
								a_actionCode,
								a_userId,
								ex);
						}
						catch (InvalidMessageTypeException ex)
						{
							throw new UnknownWorkflowUserActionException(
								"Unknown error - workflow responed with unknown message",
								a_taskMessage.WorkflowInstanceId,
								a_ticket,
								a_actionCode,
								a_userId,
								ex);
						}
					}));

			// The state query is deferred. GetWorkflowState runs on the first read of Value, after
			// the send has returned, and Lazy caches its result. If Value is never read, no query
			// is made.
			return new Lazy<IStateRepresentation>(() => m_instanceInformationService.GetWorkflowState(a_instanceId));
		}

		public override void SendUserActionAsync(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId)
		{
			// Send failures here are wrapped the same way as in the waiting path, but no state
			// lookup follows.
			SendUserAction(
				a_instanceId,
				a_ticket,
				a_actionCode,
				a_userId,
				Priority.Background,
				a_taskMessage => { m_taskMessageService.SendAsyncMessage(a_taskMessage); });
		}

		private void SendUserAction(Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId, Action<TaskMessage> a_send)
		{
			// The waiting path always uses Priority.Normal; only the background path overrides it.
			SendUserAction(a_instanceId, a_ticket, a_actionCode, a_userId, Priority.Normal, a_send);
		}

		private void SendUserAction(Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId, Priority a_priority, Action<TaskMessage> a_send)
		{
			try
			{
				// The request body holds only the ticket and the action code. The instance id and
				// the user travel on the TaskMessage envelope.
				WorkflowUserActionRequestMessage userActionRequestMessage = new WorkflowUserActionRequestMessage { Ticket = a_ticket, ActionCode = a_actionCode };

				TaskMessage taskMessage = new TaskMessage
				{
					Object = userActionRequestMessage,
					Priority = a_priority,
					UserId = a_userId,
					WorkflowInstanceId = a_instanceId,
					TaskType = global::RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients.TaskType.WorkflowUserActionRequest
				};

				a_send.Invoke(taskMessage);
			}
			catch (Exception ex)
			{
				// Any exception from the steps above, including those thrown by a_send, ends up as
				// the inner exception here, together with the identifying values of the action.
				throw new HandlingWorkflowUserActionException(WorkflowServices.BladPodczasObslugiZadaniaAkcjiUzytkownika, a_instanceId, a_ticket, a_actionCode, a_userId, ex);
			}
		}
	}
}
