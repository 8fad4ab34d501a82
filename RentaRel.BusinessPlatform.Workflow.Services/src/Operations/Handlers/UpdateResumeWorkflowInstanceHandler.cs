/*
 * Handles the update-then-resume message. The instance is moved to the newest workflow type
 * version, and the message then goes to the handler registered for ResumeWorkflowInstanceMessage.
 */
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers
{
	internal class UpdateResumeWorkflowInstanceHandler : UpdateWorkflowInstanceHandlerBase<UpdateResumeWorkflowInstanceMessage, ResumeWorkflowInstanceMessage>
	{
		/// <summary>
		/// All four dependencies go to the base classes, which throw ArgumentNullException for any
		/// null one.
		/// </summary>
		public UpdateResumeWorkflowInstanceHandler(IWorkflowRuntime a_workflowRuntime, ITaskCloseService a_taskCloseService, IWorkflowActivationRequestPersister a_activationRequestPersister, IWorkflowSnapshotService a_snapshotService)
			: base(a_workflowRuntime, a_taskCloseService, a_activationRequestPersister, a_snapshotService)
		{
		}
	}
}
