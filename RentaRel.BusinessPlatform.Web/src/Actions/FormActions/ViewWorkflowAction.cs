/*
 * Opens the workflow view for the record shown on the form. IsAllowed finds the workflow instance
 * for the element id and version, trying the lookup several times. ExecuteAction then fetches that
 * instance's current state and navigates to it. The action refuses to run on an asynchronous
 * container.
 */
using System;
using System.Threading;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework.UserMessages;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
	public class ViewWorkflowAction : FormAction<ViewWorkflowActionData>
	{
		private readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
		/// <summary>
		/// Set by IsAllowed and read by ExecuteAction, so IsAllowed must succeed first.
		/// </summary>
		private Guid m_workflowInstance;
		public ViewWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation)
		{
			m_workflowInstanceInformation = a_workflowInstanceInformation;
		}

		protected override void ExecuteAction()
		{
			var _navigationData = new WorkflowNavigationData();
			_navigationData.InstanceId = m_workflowInstance;
			var _stateRepresentation = m_workflowInstanceInformation.GetWorkflowState(_navigationData.InstanceId);
			_navigationData.WorkflowState = SlimStateRepresentationFactory.Create(_stateRepresentation);
			ActionHelper.NavigateToElement(_navigationData, Data, Context, this);
		}

		public override void ExecuteIfAsynchronousPage()
		{
			// Only a whole-page reload is accepted; any other reload kind throws with the action's
			// details.
			if(Context.ReloadKind != ReloadKinds.Whole)
				throw new Exception(string.Format("View workflow action is not supported on asynchronous container. Action details: {0}", GetAdditionalActionInfo()));
		}
		
		protected override bool IsAllowed()
		{
			var _id = GetId(Context.ElementId);
			// Data.Version overrides the form's data source. A configured WfVersion selects the
			// lookup overload that also takes the workflow version.
			var _version = DynamicValue.IsNullOrEmptyOrDefault(Data.Version) ? Context.Form.DataSource.GetValue(this) : Data.Version.GetValue(this);
            var _wfVersion = DynamicValue.GetValueOrDefault(Data.WfVersion, this, null);
			Guid? _workflowInstanceId = null;
			// Up to five lookups with a 400 ms sleep after each miss, so a lookup that keeps
			// failing blocks the request for about 2 seconds before the warning.
			for (int i = 0; i < 5; i++)
			{
				_workflowInstanceId = VersionId.IsNullOrEmpty(_wfVersion) ? m_workflowInstanceInformation.GetWorflowInstanceId(_id, _version) : m_workflowInstanceInformation.GetWorflowInstanceId(_wfVersion, _id, _version);

				if (_workflowInstanceId != null)
				{
					break;
				}

				Thread.Sleep(400);
			}
			
			if (_workflowInstanceId == null)
			{
				UserMessage.ShowWarning(Localization.NoActivatedWorkflowForGivenData);
				return false;
			}
			
			m_workflowInstance = _workflowInstanceId.Value;
			return true;
		}
	}
}
