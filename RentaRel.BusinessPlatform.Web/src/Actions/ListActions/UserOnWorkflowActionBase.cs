/*
 * Base class for list actions that act on a running workflow instance tied to the current element.
 * IsAllowed resolves the instance id and loads its state into protected fields, which derived
 * actions read after the check passes.
 */
using System;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.WorkflowStateMachine;
using UserMessages = RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public abstract class UserOnWorkflowActionBase<T> : ListAction<T> where T : WorkflowBaseActionData
	{
		#region Contructors
		
		public UserOnWorkflowActionBase(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager)
		{			
			m_workflowInstanceInformation = a_workflowInstanceInformation;			
			m_servicesConfiguration = a_servicesConfiguration;			
			m_userManager = a_userManager;
		}

		#endregion

		#region Protected Members

		protected override bool IsAllowed()
		{
			// A Guid element value is the instance id itself; otherwise the instance is looked up
			// by the element's numeric id and the data structure version. A failed TryParse leaves
			// m_workflowInstance at Guid.Empty, so a null lookup result ends in the warning below
			// instead of reusing an earlier instance.
			if (!Guid.TryParse(Convert.ToString(Context.ElementId), out m_workflowInstance))
			{
				var result = m_workflowInstanceInformation.GetWorflowInstanceId(GetId(Context.ElementId), Data.DsVersion.GetValue(this));
				if (result != null)
				{
					m_workflowInstance = result.GetValueOrDefault();
				}
			}
			if (m_workflowInstance == Guid.Empty)
			{
				UserMessages.UserMessage.ShowWarning(Localization.NoActivatedWorkflowForGivenData, string.Empty);
				return false;
			}
			m_workflowState = m_workflowInstanceInformation.GetWorkflowState(m_workflowInstance);
			// Only a Running instance passes; any other status is reported with its description.
			if (m_workflowState.CurrentStatus != ExecutionStatus.Running)
			{
				UserMessages.UserMessage.ShowWarning(String.Format(Localization.FailedToPerformAction0, m_workflowState.CurrentStatus.GetWorkflowStatusDescription()));
				return false;
			}
			return true;
		}

		#endregion

		#region Fields
		protected readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
				
		protected readonly IWorkflowServicesConfiguration m_servicesConfiguration;
				
		protected readonly IUserManager m_userManager;
				
		protected Guid m_workflowInstance;
				
		/// <summary>
		/// Set by IsAllowed, and stays null until that check reaches the state lookup.
		/// </summary>
		protected IStateRepresentation m_workflowState;

		protected const string LogComponent = "Workflow";
		#endregion
	}
}
