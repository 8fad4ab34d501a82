/*
 * Routes user actions to the service registered for the action's invoke type, so one
 * IWorkflowUserAction can front several delivery paths. Ticket reads are not routed: they come
 * from the base class and use this object's own configuration.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	public class WorkflowUserActionComposite : WorkflowUserActionBase
	{
		/// <summary>
		/// The dictionary is kept by reference. Entries that its owner adds or removes later change
		/// the routing.
		/// </summary>
		private readonly IDictionary<WorkflowInvokeType,IWorkflowUserAction> m_userActionServices;

		public WorkflowUserActionComposite(IWorkflowServicesConfiguration a_servicesConfiguration, IDictionary<WorkflowInvokeType, IWorkflowUserAction> a_userActionServices)
			: base(a_servicesConfiguration)
		{
			if (a_userActionServices == null)
			{
				throw new ArgumentNullException("a_userActionServices");
			}
			
			m_userActionServices = a_userActionServices;
		}

		public override Lazy<IStateRepresentation> SendUserAction(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId)
		{
			// The inner service's Lazy result is returned as is, so its state query still runs
			// only when Value is read.
			return GetUserActionService(a_invokeType).SendUserAction(a_instanceId, a_invokeType, a_ticket, a_actionCode, a_userId);
		}
		
		public override void SendUserActionAsync(Guid a_instanceId, WorkflowInvokeType a_invokeType, Ticket a_ticket, string a_actionCode, string a_userId)
		{
			GetUserActionService(a_invokeType).SendUserActionAsync(a_instanceId, a_invokeType, a_ticket, a_actionCode, a_userId);
		} // SendUserActionAsync

		private IWorkflowUserAction GetUserActionService(WorkflowInvokeType a_invokeType)
		{
			if (m_userActionServices.TryGetValue(a_invokeType, out var userActionService))
			{
				return userActionService;
			}

			// An invoke type without a registered service fails with NotSupportedException, whose
			// message is the invoke type's name.
			throw new NotSupportedException($"{a_invokeType}");
		}
	}
}
