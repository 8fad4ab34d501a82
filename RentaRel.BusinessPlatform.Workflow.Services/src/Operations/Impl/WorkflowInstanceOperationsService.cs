/*
 * Entry point for bulk operations on workflow instances. Most methods do not act directly. Each
 * builds one operation message and queues it as an asynchronous task per instance id, tagged with
 * a task type and the current user. The message classes match those that the operation handlers
 * take. Reactivation works differently: it reads the stored activation parameters for the ids and
 * starts new activations. The parameterless constructor gets the three dependencies from
 * ObjectBuilder; the other constructor takes them directly and rejects nulls.
 */
using System;
using System.Security;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities;
using RentaRel.BusinessPlatform.Workflow.Activities.Models.Diagram.Time;
using RentaRel.BusinessPlatform.Workflow.Operations;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Impl
{
	[HasDataContext]
	class WorkflowInstanceOperationsService : IWorkflowInstanceOperationsService
	{
		private readonly ITaskMessageService m_taskMessageService;
		private readonly IWorkflowActivationRequestPersister m_workflowActivationRequestPersister;
		private readonly IWorkflowActivator m_workflowActivator;

		/// <summary>
		/// Used when no dependencies are supplied; each one is looked up from ObjectBuilder when
		/// the object is created.
		/// </summary>
		public WorkflowInstanceOperationsService()
			: this(
				ObjectBuilder.GetInstance<ITaskMessageService>(),
				ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>(),
				ObjectBuilder.GetInstance<IWorkflowActivator>())
		{
		}

		public WorkflowInstanceOperationsService(ITaskMessageService a_taskMessageService, IWorkflowActivationRequestPersister a_workflowActivationRequestPersister, IWorkflowActivator a_workflowActivator)
		{
			if (a_taskMessageService == null)
				throw new ArgumentNullException("a_taskMessageService");
			if (a_workflowActivationRequestPersister == null)
				throw new ArgumentNullException("a_workflowActivationRequestPersister");
			if (a_workflowActivator == null)
				throw new ArgumentNullException("a_workflowActivator");

			m_taskMessageService = a_taskMessageService;
			m_workflowActivationRequestPersister = a_workflowActivationRequestPersister;
			m_workflowActivator = a_workflowActivator;
		}

		/// <summary>
		/// Like the similar methods below, this queues one task per id. Every task shares the
		/// single message object created here.
		/// </summary>
		public void StopWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.StopWorkflowInstance, new StopWorkflowInstanceMessage());
		}

		public void AbortWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.AbortWorkflowInstance, new AbortWorkflowInstanceMessage());
		}

		public void DestroyWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.DestroyWorkflowInstance, new DestroyWorkflowInstanceMessage());
		}

		public void RestartWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.RestartWorkflowInstance, new RestartWorkflowInstanceMessage());
		}

		public void ResumeWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.ResumeWorkflowInstance, new ResumeWorkflowInstanceMessage());
		}

		public void ResumeWorkflowInstancesAt(Guid[] a_workflowInstanceIds, string a_targetState, VersionId a_formId, ActivityTimeout a_activityTimeout)
		{
			// The timeout date is computed once for the call, so every instance in the batch gets
			// the same NextTimer. A null timeout leaves NextTimer null.
			Send(a_workflowInstanceIds, TaskType.ResumeWorkflowInstanceAt, new ResumeWorkflowInstanceAtMessage
				{
					TargetState = a_targetState,
					NextTimer = a_activityTimeout != null ? (DateTime?) a_activityTimeout.GetTimeoutDate() : null,
					FormId = a_formId,
				});
		}

		public void UpdateRestartWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.UpdateRestartWorkflowInstance, new UpdateRestartWorkflowInstanceMessage());
		}

		public void UpdateResumeWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			Send(a_workflowInstanceIds, TaskType.UpdateResumeWorkflowInstance, new UpdateResumeWorkflowInstanceMessage());
		}

		public void UpdateResumeWorkflowInstancesAt(Guid[] a_workflowInstanceIds, string a_targetState, VersionId a_formId, ActivityTimeout a_activityTimeout)
		{
			// The same rule as ResumeWorkflowInstancesAt applies: one timer value for the whole
			// batch, or null when no timeout is given.
			Send(a_workflowInstanceIds, TaskType.UpdateResumeWorkflowInstanceAt, new UpdateResumeWorkflowInstanceAtMessage
			{
				TargetState = a_targetState,
				NextTimer = a_activityTimeout != null ? (DateTime?) a_activityTimeout.GetTimeoutDate() : null,
				FormId = a_formId,
			});
		}

		public void ReactivateWorkflowInstances(Guid[] a_workflowInstanceIds)
		{
			// Parameters are loaded for all ids in one call, and one activation is started for
			// each entry returned.
			var parameters = m_workflowActivationRequestPersister.GetParameters(a_workflowInstanceIds);
			foreach (var workflowActivationParameters in parameters)
			{
				// A new parameters object is built from the stored values of the same seven
				// fields, so the reactivated workflow gets the original version, user, invoke
				// type, priority, data and parent link.
				var newWorkflowActivationParameters = new WorkflowActivationParameters(
					workflowActivationParameters.VersionId,
					workflowActivationParameters.UserId,
					workflowActivationParameters.InvokeType,
					workflowActivationParameters.Priority,
					workflowActivationParameters.Data,
					workflowActivationParameters.ParentInstanceId,
					workflowActivationParameters.ParentOperation);

				// Any value returned by ActivateAsync is ignored, so this method does not learn
				// how each activation ends.
				m_workflowActivator.ActivateAsync(newWorkflowActivationParameters);
			}
		}

		private void Send(Guid[] a_workflowInstancesIds, TaskType a_taskType, WorkflowInstanceOperationsMessageBase a_message)
		{
			// The current user is resolved once, before the loop, and its ID is converted to a
			// string because TaskMessage.UserId holds one. If the id array is null, this lookup
			// still runs before the loop throws.
			var userId = ObjectBuilder.GetInstance<IUserInfo>().ID.ToString();

			foreach (var workflowInstanceId in a_workflowInstancesIds)
			{
				// Each task message carries its own instance id and Standard priority but points
				// to the same shared operation message. An empty id array queues nothing.
				var message = new TaskMessage
					{
						UserId = userId,
						Object = a_message,
						TaskType = a_taskType,
						WorkflowInstanceId = workflowInstanceId,
						Priority = Priority.Standard
					};

				// Messages are sent one at a time. If a send throws partway through, the messages
				// already queued stay queued and the remaining ids are skipped.
				m_taskMessageService.SendAsyncMessage(message);
			}
		}
	}
}
