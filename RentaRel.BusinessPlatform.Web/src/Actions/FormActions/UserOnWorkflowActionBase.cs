/*
 * Base for form actions that act on the workflow running for the form's record. IsAllowed first
 * takes the workflow instance from the page's workflow navigation control. Failing that, it looks
 * the instance up from the form's data source value and element id. It then takes the instance's
 * state and allows the action only while the workflow waits for a user command. The instance id
 * and state are kept in protected fields for derived actions, and any failed step shows a warning
 * and returns false.
 */
using System;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.BusinessPlatform.Web.Controls.Navigation;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.Framework.UserMessages;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using IUserManager = RentaRel.BusinessPlatform.Guts.Security.User.IUserManager;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
	public abstract class UserOnWorkflowActionBase<T> : FormAction<T> where T : FormActionData
	{
		protected const string LogComponent = "Workflow";
		protected readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
		protected readonly IWorkflowServicesConfiguration m_servicesConfiguration;
		protected readonly IUserManager m_userManager;
		/// <summary>
		/// Set by IsAllowed and valid only after it returned true.
		/// </summary>
		protected Guid m_workflowInstance;
		protected SlimStateRepresentation m_workflowState;

		public UserOnWorkflowActionBase(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager)
		{
			m_workflowInstanceInformation = a_workflowInstanceInformation;
			m_servicesConfiguration = a_servicesConfiguration;
			m_userManager = a_userManager;
		}


		protected override bool IsAllowed()
		{
			IWorkflowNavigationControl _workflowNavigationControl = Context.NavigationControl as IWorkflowNavigationControl;
			Guid? _instanceId = _workflowNavigationControl?.DisplayInfo?.InstanceId;

			if (_instanceId == null)
			{
				// The lookup needs the form's data source value, so a form without one is reported
				// as not being on a workflow.
				if (DynamicValue.IsNullOrEmptyOrDefault(Context.Form.DataSource))
				{
					UserMessage.ShowWarning(Localization.FailedToPerformTheFormIsNotOnTheWorkflow);
					return false;
				}

				else
				{
					VersionId _dataSourceValue = Context.Form.DataSource.GetValue(this);
					_instanceId = m_workflowInstanceInformation.GetWorflowInstanceId(GetId(Context.ElementId), _dataSourceValue);
					if (_instanceId == null)
					{
						UserMessage.ShowWarning(Localization.NoActivatedWorkflowForGivenData);
						return false;
					}
				}
			}

			m_workflowInstance = _instanceId.Value;
			// The state held by the navigation control is reused when present, which avoids a
			// query; otherwise it is fetched for the instance.
			m_workflowState = _workflowNavigationControl?.DisplayInfo?.WorkflowState ?? SlimStateRepresentationFactory.Create(m_workflowInstanceInformation.GetWorkflowState(m_workflowInstance));
			// Any status other than WaitForUserCommand is rejected, and the warning names the
			// current status.
			if (m_workflowState.CurrentStatus != ExecutionStatus.WaitForUserCommand)
			{
				UserMessage.ShowWarning(string.Format(Localization.FailedToPerformAction0, m_workflowState.CurrentStatus.GetWorkflowStatusDescription()));
				return false;
			}

			return true;
		}
	}
}
