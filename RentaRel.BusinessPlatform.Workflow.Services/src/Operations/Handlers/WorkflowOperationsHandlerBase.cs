/*
 * Serves as the base for workflow operation handlers. Handle(TaskMessage) unwraps the task's
 * payload, runs the typed Handle with the task's instance id and user id, then closes the task.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	internal abstract class WorkflowOperationsHandlerBase<TMessage> : ITaskMessageHandler
	where TMessage : WorkflowInstanceOperationsMessageBase
	{
		protected const string LogComponent = "Workflow";

		public WorkflowOperationsHandlerBase(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService)
		{
			if(a_workflowRuntime == null)
				throw new ArgumentNullException(nameof(a_workflowRuntime));
			if(a_taskCloseService == null)
				throw new ArgumentNullException(nameof(a_taskCloseService));

			WorkflowRuntime = a_workflowRuntime;
			TaskCloseService = a_taskCloseService;
		}

		protected IWorkflowRuntime WorkflowRuntime { get; }
		protected ITaskCloseService TaskCloseService { get; }

		/// <summary>
		/// Operation procedures run against the data context named WORKFLOW_TASKS; overriding this
		/// method changes that for the derived handler.
		/// </summary>
		protected virtual IDataContext GetOperationsDataContext()
		{
			return DataContext.Current("WORKFLOW_TASKS");
		}

		public virtual void Handle(TaskMessage a_taskMessage)
		{
			var message = a_taskMessage.Object as TMessage;
			// A payload of another type returns without closing the task; if the typed Handle
			// throws, CloseCompletedTask is not reached either.
			if(message == null)
				return;

			Handle(message, a_taskMessage.WorkflowInstanceId, a_taskMessage.UserId);

			TaskCloseService.CloseCompletedTask(a_taskMessage);
		}

		public abstract void Handle(TMessage a_message, Guid a_workflowInstanceId, string a_userId);
	}
}
