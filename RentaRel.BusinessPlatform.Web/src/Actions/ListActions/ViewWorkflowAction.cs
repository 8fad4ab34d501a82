/*
 * Opens the workflow preview for the current list element. IsAllowed finds the workflow instance
 * id and stores it in m_workflowInstance. ExecuteAction then loads that instance's state and
 * navigates to it. Only full page reloads are supported.
 */
using System.Threading;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.VersionServer;
using System;
using UserMessages = RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class ViewWorkflowAction : ListAction<ViewWorkflowActionData>
	{
		#region Constructors
		
		public ViewWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation)
		{
						
			m_workflowInstanceInformation = a_workflowInstanceInformation;
		}

		#endregion

		#region Protected Members

		protected override bool IsAllowed()
		{
			// A Guid element value is taken as the instance id without any lookup.
			if (Guid.TryParse(Convert.ToString(Context.ElementId), out m_workflowInstance))
			{
				return true;
			}

			Guid? instance;
			instance = null;
			int id = GetId(Context.ElementId);
			var version = Data.DsVersion.GetValue(this);
			var workflowVersion = Data.WfVersion.GetValueOrDefault(this, null);
			// The lookup is tried up to five times with a 400 ms pause after each miss, so an
			// element with no instance waits about 2 seconds in total before the warning. When a
			// workflow version is configured, the lookup is narrowed to that version.
			for (int i = 0; i < 5; i++)
			{
				instance = VersionId.IsNullOrEmpty(workflowVersion)
						? m_workflowInstanceInformation.GetWorflowInstanceId(id, version)
						: m_workflowInstanceInformation.GetWorflowInstanceId(workflowVersion.Id, id, version);
				if (instance != null)
				{
					break;
				}
				Thread.Sleep(400);
			}
			//po 5 próbach nie udało się uzyskać id procesu
			if (instance != null)
			{
				m_workflowInstance = instance.GetValueOrDefault();
				return true;
			}

			UserMessages.UserMessage.ShowWarning(Localization.NoActivatedWorkflowForGivenData, string.Empty);						
			
			return false;
		}

		protected override void ExecuteAction()
		{			
			var navData = new WorkflowNavigationData();				
			navData.InstanceId = m_workflowInstance;			
			
			var state = m_workflowInstanceInformation.GetWorkflowState(navData.InstanceId);
			navData.WorkflowState = SlimStateRepresentationFactory.Create(state);
			// When the state carries no element id (0), the id of the current list element is
			// filled in.
			if (navData.WorkflowState.ElementId == 0)
			{
				navData.WorkflowState.ElementId = GetId(Context.ElementId);
			}
			
			ActionHelper.NavigateToElement(navData, Data, Context, this);
		}

		/// <summary>
		/// Próba wykonania akcji na ktimś ładowanym asynchronicznie
		/// </summary>
		public override void ExecuteIfAsynchronousPage()
		{
			// Any partial reload throws before the preview navigation can run.
			if (Context.ReloadKind != ReloadKinds.FullReload)
			{
				throw new Exception("View workflow action is not supported on asynchronous container. Action details: " + GetAdditionalActionInfo());
			}
		}
		#endregion

		#region Fields
		private readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
						
		private Guid m_workflowInstance;

		#endregion
	}
}
