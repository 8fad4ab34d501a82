/*
 * Delivers user actions to workflow instances inside this process by continuing them directly
 * through the injected invoker with a UserActionTrigger. The asynchronous variant runs the same
 * synchronous path on a thread-pool task.
 */
using System;
using System.Threading.Tasks;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Runtime;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal sealed class WorkflowInProcUserAction : WorkflowUserActionBase
	{
		private readonly IWorkflowInvoker m_invoker;

		public WorkflowInProcUserAction(IWorkflowInvoker a_invoker, IWorkflowServicesConfiguration a_servicesConfiguration) : base(a_servicesConfiguration)
		{
			m_invoker = a_invoker;
		}

		public override Lazy<IStateRepresentation> SendUserAction(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId)
		{
			// The workflow is continued right here on the calling thread, and the state is
			// computed before the Lazy exists.
			IStateRepresentation result = m_invoker.Continue(a_instanceId, new UserActionTrigger(a_ticket, a_actionCode, a_userId));
			// The Lazy only wraps the result that was already computed, so no deferred work is
			// left in it.
			return new Lazy<IStateRepresentation>(() => result).Force();
		}

		public override void SendUserActionAsync(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId)
		{
			// The task is started and not kept, so the method returns at once and the caller never
			// sees the result or any exception from Continue.
			Task.Run(() => SendUserAction(a_instanceId, a_invokeType, a_ticket, a_actionCode, a_userId));
		}
	}
}
