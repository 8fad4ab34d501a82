/*
 * Shared base for user action services. It holds the services configuration and reads the action
 * ticket of a workflow instance through the persistence service that this configuration returns.
 * Sending actions is left to subclasses. Both ticket reads wrap failures of GetTicket in
 * WorkflowUserActionServiceException together with the instance id.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Services.StateMachine;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	public abstract class WorkflowUserActionBase : IWorkflowUserAction
	{
		private readonly IWorkflowServicesConfiguration m_servicesConfiguration;

		/// <summary>
		/// A null configuration fails here rather than later, in GetActionTicket.
		/// </summary>
		public WorkflowUserActionBase(IWorkflowServicesConfiguration a_servicesConfiguration)
		{
			if (a_servicesConfiguration == null)
			{
				throw new ArgumentNullException("a_servicesConfiguration");
			}

			m_servicesConfiguration = a_servicesConfiguration;
		}

		public Ticket GetActionTicket(Guid a_instanceId)
		{
			// Only GetTicket is inside the try. An exception thrown while obtaining the
			// persistence service propagates unwrapped.
			IExtendedPersistenceService svc = m_servicesConfiguration.PersistenceService(null, a_instanceId);
			try
			{
				return svc.GetTicket();
			}
			catch (Exception ex)
			{
				throw new WorkflowUserActionServiceException(WorkflowServices.BladPodczasPobieraniaTicketuAkcjiUzytkownika, a_instanceId, ex);
			}
		}

		public virtual Ticket GetActionTicket(Guid a_instanceId, out string a_userId, out ExecutionStatus a_workflowStatus)
		{
			IExtendedPersistenceService svc = m_servicesConfiguration.PersistenceService(null, a_instanceId);
			try
			{
				// The user id and the status come from the same GetTicket call as the ticket. The
				// third out value is discarded.
				return svc.GetTicket(out a_userId, out a_workflowStatus, out _);
			}
			catch (Exception ex)
			{
				throw new WorkflowUserActionServiceException(WorkflowServices.BladPodczasPobieraniaTicketuAkcjiUzytkownika, a_instanceId, ex);
			}
		}

		/// <summary>
		/// Subclasses decide how the action is delivered and when the returned state is read.
		/// </summary>
		public abstract Lazy<IStateRepresentation> SendUserAction(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId);

		public abstract void SendUserActionAsync(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId);
	}
} // WorkflowUserActionBase
