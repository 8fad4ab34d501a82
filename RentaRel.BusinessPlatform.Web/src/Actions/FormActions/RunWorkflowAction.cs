/*
 * Sends a configured user decision to the workflow instance shown on the current form, then, in
 * the non-generic subclass, switches the form to the resulting state. IsAllowed reads the
 * displayed workflow state, fetches an action ticket and fills the shared fields, and
 * ExecuteAction passes those fields to SendUserAction, so IsAllowed must succeed first. The
 * generic ExecuteAction stores the returned lazy state in m_newState, which the subclass reads
 * after calling the base. Handled workflow failures are logged and shown as user messages instead
 * of being rethrown.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Common.ActionFramework;
    using Common.Web.ActionFramework;
    using Forms.ActionData;
    using Guts.Security.User;
    using BusinessPlatform.Workflow;
    using BusinessPlatform.Workflow.Activation;
    using BusinessPlatform.Workflow.Activities.Services;
    using BusinessPlatform.Workflow.Navigation;
    using BusinessPlatform.Workflow.Services;
    using BusinessPlatform.Workflow.Services.Exceptions;
    using Navigation.Interfaces.Controls;
    using Framework.Log;
    using Framework.UserMessages;
    using Resources.Lang;
    using Web.Workflow;
    using WorkflowStateMachine;
    using Localization = Application.Contracts.Localization;

    /// <summary>
    /// Generic base for actions that send a user decision to a running workflow.
    /// </summary>
    [PartNotDiscoverable]
    public class RunWorkflowAction<T> : FormAction<T>
        where T : RunWorkflowActionData
    {
        private const string LogComponent = "Workflow";
        private readonly IUserManager m_userManager;
        private readonly IWorkflowUserAction m_workflowUserAction;
        /// <summary>
        /// The ticket, stamp, operation, instance id and user id below are filled by IsAllowed and
        /// read by ExecuteAction, and they keep their defaults until IsAllowed gets that far.
        /// </summary>
        private Ticket m_actionTicket;
        private string m_currentWorkerStamp;
        private string m_currentOperation;
        private Guid m_workflowInstanceId;
        private string m_currentUserId;
        /// <summary>
        /// Protected so the subclass can call SwitchForm and read the default preview form; it is
        /// set by IsAllowed.
        /// </summary>
        protected IWorkflowNavigationControl m_work;
        /// <summary>
        /// Holds the lazy state returned by SendUserAction, and stays null until a send succeeds.
        /// </summary>
        protected Lazy<IStateRepresentation> m_newState;

        public RunWorkflowAction(IUserManager a_userManager, IWorkflowUserAction a_workflowUserAction)
        {
            m_userManager = a_userManager;
            m_workflowUserAction = a_workflowUserAction;
        }

        /// <summary>
        /// Checks, in order, that the form is on a workflow, a ticket can be obtained, the workflow
        /// status is OK, a current operation exists, the user may act, and the ticket matches the
        /// displayed state.
        /// </summary>
        protected override bool IsAllowed()
        {
            // The cast gives null when the form's navigation control is not a workflow one, which
            // is the not-in-workflow case.
            m_work = Context.NavigationControl as IWorkflowNavigationControl;
            if(m_work == null)
            {
                UserMessage.ShowWarning(Localization.YouAreNotInWorkflowEditMode);
                return false;
            }
            // The operation and worker stamp come from the state displayed on the form, and are
            // compared with the fresh ticket further down.
            m_workflowInstanceId = m_work.DisplayInfo.InstanceId;
            m_currentOperation = m_work.DisplayInfo.WorkflowState.CurrentOperation;
            m_currentWorkerStamp = m_work.DisplayInfo.WorkflowState.CurrentWorkerStamp;
            string worker;
            ExecutionStatus executionStatus;
            try
            {
                // The assigned worker and the execution status come back through out parameters
                // along with the ticket. Only WorkflowUserActionServiceException is caught here,
                // so any other exception propagates.
                m_actionTicket = m_workflowUserAction.GetActionTicket(m_workflowInstanceId, out worker, out executionStatus);
            }
            catch (WorkflowUserActionServiceException ex)
            {
                Logger.LogError(Web.NieUdaloSieWykonacAkcjiNaProcesie, ex);
                UserMessage.ShowError(Web.NieUdaloSieWykonacAkcjiNaProcesie);
                return false;
            }

            // Any status other than OK stops the action, and the warning includes the status
            // description.
            if(executionStatus != ExecutionStatus.OK)
            {
                UserMessage.ShowWarning(string.Format(Localization.FailedToPerformAction0, executionStatus.GetWorkflowStatusDescription()));
                return false;
            }

            // A null worker stamp passes this check; only an empty one is refused.
            if (string.IsNullOrEmpty(m_currentOperation) || m_currentWorkerStamp == string.Empty)
            {
                Logger.LogWarning(LogComponent, string.Format(Web.FormularzNieZnajdujeSieNaProcesie0NazwaAktywnosciJestNieznana, m_workflowInstanceId));
                UserMessage.ShowWarning(Localization.FailedToPerformTheFormIsNotOnTheWorkflow);
                return false;
            }

            // The id is converted to a string so it can be compared with the worker string and
            // sent with the action.
            m_currentUserId = m_userManager.GetCurrentUserInfo().ID.ToString();
            // An empty worker means anyone may act; otherwise only that user.
            if (!string.IsNullOrEmpty(worker) && !worker.Equals(m_currentUserId))
            {
                UserMessage.ShowShield(Localization.UserIsNotAuthorizedToPerformTheCurrentAction);
                return false;
            }

            // A ticket for a different operation or stamp means the workflow moved on since the
            // form was shown, so the user's decision would apply to the wrong step.
            if (m_actionTicket.Operation != m_currentOperation || m_actionTicket.WorkerStamp != m_currentWorkerStamp)
            {
                // The arguments fill the message placeholders in order: user, instance, displayed
                // operation and stamp, action code, then the ticket's operation and stamp.
                Logger.LogWarning(LogComponent, Web.BladPodczasWykonywaniaAkcjiPrzezUrzytkownika0NaProcesie1Czynnosc23KodAkcji4ProcesJestWInnymStaniePobranyTicketWzbudzeniaJestDlaCzynnosci56, null, m_currentUserId, m_workflowInstanceId, m_currentOperation, m_currentWorkerStamp, Data.ActionCode.GetValue(this), m_actionTicket.Operation, m_actionTicket.WorkerStamp);
                UserMessage.ShowWarning(Localization.CannotPerformActionWorkflowIsInAnotherState);
                return false;
            }
            return true;
        }

        protected override void ExecuteAction()
        {
            // With AsynchronousInvoke set, the action is sent as an AsyncRequest; otherwise it is
            // sent as a Request.
            WorkflowInvokeType invokeType = Data.AsynchronousInvoke ? WorkflowInvokeType.AsyncRequest : WorkflowInvokeType.Request;

            try
            {
                // m_newState stays null when any of the handled exceptions below is thrown.
                m_newState = m_workflowUserAction.SendUserAction(m_workflowInstanceId, invokeType, m_actionTicket, Data.ActionCode.GetValue(this), m_currentUserId);
            }
            catch (HandlingWorkflowUserActionException ex)
            {
                Logger.LogError(LogComponent, ex.Message, ex);
                UserMessage.ShowError(Web.NieUdaloSieWykonacAkcjiBladWyslaniaZadania);
            }
            catch (NotPerformedWorkflowUserActionException ex)
            {
                Logger.LogError(LogComponent, ex.Message, ex);
                UserMessage.ShowError(Web.NieUdaloSieWykonacAkcjiProcesZwrocilBlad);
            }
            catch (TimeoutWorkflowUserActionException ex)
            {
                Logger.LogError(LogComponent, ex.Message, ex);
                UserMessage.ShowError(Web.NieUdaloSieWykonacAkcjiUplynalLimitCzasu);
            }
            catch (PerformeWorkflowUserActionException ex)
            {
                Logger.LogError(LogComponent, ex.Message, ex);
                UserMessage.ShowError(Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad);
            }
            catch (WorkflowExceptionHandledException ex)
            {
                // For this exception, no user message is shown, and the warning is written only
                // when the Warning level is enabled for this component.
                if (Logger.Current.IsLogging(LogLevel.Warning, LogComponent))
                {
                    Logger.LogWarning(LogComponent, ex.Message, null, m_workflowInstanceId);
                }
            }
        }

        public override List<IVisitor> GetVisitors()
        {
            // The base visitors are kept, and the workflow visitor is appended to them.
            var visitors = base.GetVisitors();
            visitors.Add(new RunWorkflowActionVisitor());
            return visitors;
        }
    }

    /// <summary>
    /// After sending the action, switches the form to the returned state.
    /// </summary>
    public class RunWorkflowAction : RunWorkflowAction<RunWorkflowActionData>
    {
        public RunWorkflowAction(IUserManager a_userManager, IWorkflowUserAction a_workflowUserAction) :
            base(a_userManager, a_workflowUserAction)
        {}

        protected override void ExecuteAction()
        {
            // The action is sent first, and any handled failure in the base leaves m_newState
            // null.
            base.ExecuteAction();
            SlimStateRepresentation newState;
            // Without a created state, an empty state with the default preview form is shown
            // instead.
            if (m_newState != null && m_newState.IsValueCreated)
            {
                newState = SlimStateRepresentationFactory.Create(m_newState.Value);
            }
            else
            {
                newState = SlimStateRepresentationFactory.Create(null);
                // The fallback state uses the default preview form of the state that was displayed
                // before the action.
                newState.PreviewForm = m_work.DisplayInfo.WorkflowState.DefaultPreviewForm;
            }

            // SwitchForm runs in both branches, so the form changes even when sending failed, and
            // ActionText is passed along with the state.
            m_work.SwitchForm(newState, Data.ActionText.GetValue(this));
        }
    }
}
