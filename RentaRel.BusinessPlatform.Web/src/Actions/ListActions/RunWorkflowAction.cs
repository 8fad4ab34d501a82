/*
 * Sends a configured user action to the workflow instances linked to list elements. ExecuteAction
 * takes either the single current element or all selected elements and resolves each to a workflow
 * instance id. IsAllowed then checks that the instance is running and that the current user may
 * act on it; mappings are run, and RunWorkflow sends the action. IsAllowed stores the current user
 * id in m_currentUserId, which RunWorkflow passes to the workflow service, so the two must run in
 * that order. A success message appears only when every element went through.
 */
using System;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Resources;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Workflow.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.WorkflowStateMachine;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class RunWorkflowAction : ListAction<RunWorkflowActionData>
	{
		#region Public Properties

		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				// IdenpendentFromSelection allows several selected rows; every other type requires
				// exactly one.
				if (Data.ActionType == RunWorkflowType.IdenpendentFromSelection)
				{
					return SelectionMode.Multiple;
				}
				return SelectionMode.Single;
			}
		}

		#endregion

		#region Constructor
		
		public RunWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IUserManager a_userManager, IWorkflowUserAction a_workflowUserAction)
		{			
			m_workflowInstanceInformation = a_workflowInstanceInformation;			
			m_userManager = a_userManager;			
			m_workflowUserAction = a_workflowUserAction;
		}

		#endregion

		#region Protected Members

		protected override void ExecuteAction()
		{				
			bool success = true;

			// BasedOnSelection works on the current element only; any other type walks the whole
			// selection.
			var processElements = (Data.ActionType == RunWorkflowType.BasedOnSelection)
				? new[] {Context.ElementId}
				: Context.SelectedElements;

			foreach (var processElementsElement in processElements)
			{			
				Guid workflowInstanceId;
				int elementId = 0;
				// An element value that parses as a Guid is used directly as the workflow instance
				// id. Otherwise it is treated as a data element, and its instance is looked up by
				// numeric id and data structure version. If that lookup returns null,
				// workflowInstanceId stays Guid.Empty from the failed TryParse, and IsAllowed
				// rejects the element.
				if (!Guid.TryParse(Convert.ToString(processElementsElement),out workflowInstanceId))
				{
					elementId = GetId(processElementsElement);					
					if (Data.DsVersion.IsNullOrEmpty())
					{
						throw new NotSupportedException(
							"Continue workflow action for selected data element requires specifying the version of the data structure. Action details: " +
							GetAdditionalActionInfo());
					}
				
					var id = m_workflowInstanceInformation.GetWorflowInstanceId(elementId, Data.DsVersion.GetValue(this));

					if (id != null)
					{
						workflowInstanceId = id.GetValueOrDefault();
					}
				}

				Ticket actionTicket;
				if (IsAllowed(workflowInstanceId, out actionTicket))
				{					
					// elementId stays 0 when the element was a Guid, so mappings run only for
					// elements resolved through a data element.
					if (elementId > 0)
					{ 
						MappingsExecutorHelper.ExecuteMappings(elementId, Data.GetMappingStructure().GetValue(this), Data.Mappings, Configuration); 
					}

					Lazy<IStateRepresentation> state;
					if (RunWorkflow(workflowInstanceId, actionTicket, out state))
					{
						// nawigacja do podglądu workflow
						if (
							Data.ActionType == RunWorkflowType.BasedOnSelection &&
							Data.NavigateToWorkflowView && (state != null))
						{							
							// Navigating to the workflow preview ends the whole action at this
							// element, so no success message is shown. This happens only for
							// BasedOnSelection, which processes a single element anyway.
							ActionHelper.NavigateToElement(
								new WorkflowNavigationData
								{
									WorkflowState = SlimStateRepresentationFactory.Create(state.Value),
									InstanceId = workflowInstanceId
								},
								Data,
								Context,
								this);
							return;
						}
						
						// continue skips the success = false below; any element that was rejected
						// or whose action failed falls through to it.
						continue;
					}					
				}
				success = false;
			}			
			if (success)
			{
				UserMessage.ShowInfo(Data.Message.GetValue(this));
			}
		}

		/// <summary>
		/// Próba wykonania akcji na ktimś ładowanym asynchronicznie
		/// </summary>
		public override void ExecuteIfAsynchronousPage()
		{
			if (Context.ReloadKind != ReloadKinds.FullReload && Data.NavigateToWorkflowView)
			{
				throw new NotSupportedException("Continue workflow action with enabled process preview is not supported on asynchronous container. Action details: " + GetAdditionalActionInfo());
			}
		}
		#endregion

		#region Private functions

		private bool RunWorkflow(Guid a_workflowInstanceId, Ticket a_actionTicket, out Lazy<IStateRepresentation> a_workflowState)
		{
			a_workflowState = null;
			// AsynchronousInvoke selects the asynchronous request type instead of a plain request.
			var invokeType = Data.AsynchronousInvoke ? WorkflowInvokeType.AsyncRequest : WorkflowInvokeType.Request;
			try
			{
				a_workflowState = m_workflowUserAction.SendUserAction(a_workflowInstanceId, invokeType, a_actionTicket, Data.ActionCode.GetValue(this), m_currentUserId);
			}
			catch (HandlingWorkflowUserActionException ex)
			{
				// Each failure type is logged and mapped to its own error message, and false marks
				// the element as failed.
				Logger.LogError(LogComponent, ex.Message, ex);
				UserMessage.ShowError(Lang.Web.NieUdaloSieWykonacAkcjiBladWyslaniaZadania);
				return false;
			}
			catch (NotPerformedWorkflowUserActionException ex)
			{
				Logger.LogError(LogComponent, ex.Message, ex);
				UserMessage.ShowError(Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilBlad);
				return false;
			}
			catch (TimeoutWorkflowUserActionException ex)
			{
				Logger.LogError(LogComponent, ex.Message, ex);
				UserMessage.ShowError(Lang.Web.NieUdaloSieWykonacAkcjiUplynalLimitCzasu);
				return false;
			}
			catch (PerformeWorkflowUserActionException ex)
			{
				Logger.LogError(LogComponent, ex.Message, ex);
				UserMessage.ShowError(Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad);
				return false;
			}
			catch (WorkflowExceptionHandledException ex)
			{
				// A WorkflowExceptionHandledException is only logged as a warning, and the method
				// still returns true with a_workflowState left null. The caller therefore counts
				// the element as done but skips the preview navigation.
				if (Logger.Current.IsLogging(LogLevel.Warning, LogComponent))
				{
					Logger.LogWarning(LogComponent, ex.Message, null, a_workflowInstanceId);
				}
			}
			return true;
		}
		
		private bool IsAllowed(Guid a_workflowInstanceId, out Ticket a_actionTicket)
		{
			a_actionTicket = null;
			// Guid.Empty means no instance was resolved for the element.
			if (a_workflowInstanceId == Guid.Empty)
			{
				UserMessage.ShowWarning(Localization.NoActivatedWorkflowForGivenData, string.Empty);
				return false;
			}
			string userId;
			ExecutionStatus status;
			try
			{
				a_actionTicket = m_workflowUserAction.GetActionTicket(a_workflowInstanceId, out userId, out status);
			}
			catch (WorkflowUserActionServiceException ex)
			{
				Logger.LogError(Lang.Web.NieUdaloSieWykonacAkcjiNaProcesie, ex);
				UserMessage.ShowError(Lang.Web.NieUdaloSieWykonacAkcjiNaProcesie);
				return false;
			}
			if (status != ExecutionStatus.Running)
			{
				UserMessage.ShowWarning(String.Format(Localization.FailedToPerformAction0,status.GetWorkflowStatusDescription()));
				return false;
			}
			// Stored for RunWorkflow, which sends it along with the user action.
			m_currentUserId = m_userManager.GetCurrentUserInfo().ID.ToString();
			// An empty user id on the ticket lets any user act; otherwise only the matching
			// current user may, e.g. a ticket bound to user 7 blocks user 9.
			if (!String.IsNullOrEmpty(userId) && !userId.Equals(m_currentUserId))
			{
				UserMessage.ShowShield(Localization.UserIsNotAuthorizedToPerformTheCurrentAction);
				return false;
			}
			return true;
		}
		
		#endregion

		#region Fields
		private readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
		private readonly IUserManager m_userManager;
		private readonly IWorkflowUserAction m_workflowUserAction;
		private string m_currentUserId;
		private const string LogComponent = "Workflow";

		#endregion
	}
}
