/*
 * Turns the registration and removal of a workflow activity's timeout into messages sent through
 * the injected sender, so no timer is kept in this process. A registration carries the instance,
 * ticket, deadline and user. A removal carries only the instance and ticket.
 */
using System;

using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.WorkflowStateMachine;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal class ActivityTimeoutService : IActivityTimeoutService
	{
		private readonly IMessageSender m_messageSender;

		public ActivityTimeoutService(IMessageSender a_messageSender)
		{
			m_messageSender = a_messageSender;
		}

		public void RegisterTimeout(Guid a_workflowInstanceId, Ticket a_ticket, DateTime a_timeout, string a_userId)
		{
			m_messageSender.SendMessageAsync(
				new ActivityTimeoutRegisteredMessage
				{
					InstanceId = a_workflowInstanceId,
					Ticket = a_ticket,
					Timeout = a_timeout,
					UserId = a_userId,
				});
		}

		public void UnregisterTimeout(Guid a_workflowInstanceId, Ticket a_ticket)
		{
			// The timeout to drop is named by the same instance and ticket pair that was given
			// when it was registered.
			m_messageSender.SendMessageAsync(
				new ActivityTimeoutUnregisteredMessage { InstanceId = a_workflowInstanceId, Ticket = a_ticket });
		}
	}
}
