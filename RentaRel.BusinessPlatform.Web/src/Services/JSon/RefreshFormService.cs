/*
 * Computes an integer status for a workflow instance from its execution status, its current
 * preview form and its operation and worker stamp. The caller's form id and previous operation and
 * stamp are compared against the workflow ticket and state, and the method returns 0, 1 or 2.
 */
using System;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Services.JSon
{
#pragma warning disable 1591

	[global::RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy.JsonServiceAttribute(Namespace = @"RentaRel.BusinessPlatform.Web.Services.JSon", Name = @"RefreshFormService")]
	public sealed class RefreshFormService
	{

		[global::RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy.JsonMethodAttribute(Name = @"RefreshForm")]
		public static int RefreshForm(string a_workflowInstanceId, string a_user, string a_overviewFormId, string a_previousOperation, string a_previousWorkerStamp)
		{

			// A null or malformed id makes the Guid constructor throw.
			Guid instanceId = new Guid(a_workflowInstanceId);
			var ticket = ObjectBuilder.GetInstance<global::RentaRel.BusinessPlatform.Workflow.Activities.Services.IWorkflowInstanceInformation>().GetWorkflowTicket(instanceId, out _, out var executionStatus, out _);

			// Relies on enum order: Aborted and every later status return 1.
			if (executionStatus >= WorkflowStateMachine.ExecutionStatus.Aborted)
			{
				return 1;
			}

			if (executionStatus == WorkflowStateMachine.ExecutionStatus.Executing)
			{
				var currentState = ObjectBuilder.GetInstance<global::RentaRel.BusinessPlatform.Workflow.Activities.Services.IWorkflowInstanceInformation>().GetWorkflowState(instanceId);

				// A form id that does not parse skips this check.
				if (currentState.Data.TryGetValue(RentaRel.BusinessPlatform.Workflow.Variables.WorkflowAccessExtensions.Keys.CurrentPreviewForm, out var value) && Guid.TryParse(a_overviewFormId, out var id) && ((VersionId)value).Id != id)
				{
					return 1;
				}

				// Both previous values must be non-empty; a ticket still matching them returns 2.
				if (!string.IsNullOrEmpty(a_previousOperation) && !string.IsNullOrEmpty(a_previousWorkerStamp) && ticket.Operation == a_previousOperation && ticket.WorkerStamp == a_previousWorkerStamp)
				{
					return 2;
				}
				
				// Same operation but a new stamp in the state returns 0.
				if (!string.IsNullOrEmpty(a_previousOperation) && !string.IsNullOrEmpty(a_previousWorkerStamp) && currentState.CurrentOperation == a_previousOperation && currentState.CurrentWorkerStamp != a_previousWorkerStamp)
				{
					return 0;
				}

				return 1;
			}

			// Reached for statuses below Aborted other than Executing.
			return 2;
		}

	}

#pragma warning restore 1591
}
