/*
 * Removes the performer from the current activity of a workflow instance. IsAllowed adds one rule
 * to the base check: a user id must currently be set in the workflow variables, and a warning is
 * shown otherwise. ExecuteAction asks the persistence service to clear the user, using the current
 * ticket and the current user's id. It shows the configured message on success. On failure it logs
 * the instance, operation and worker stamp and shows a generic error.
 */
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Extensions;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions.ActorActions
{
    public class ClearUserOnWorkflowAction : UserOnWorkflowActionBase<ClearUserOnWorkflowActionData>
    {
        public ClearUserOnWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager) : base(a_workflowInstanceInformation, a_servicesConfiguration, a_userManager)
        {
        }

        protected override bool IsAllowed()
        {
            if (!base.IsAllowed())
                return false;

            // je¿eli isStartUserChoice a osoba jest nieprzypisana - to uprawniona - w przeciwnym wypadku nie uprawniona
            if (string.IsNullOrEmpty(m_workflowState.GetVariables().GetUserId()))
            {
                // Clearing is refused when the variables hold a null or empty user id, because
                // there is no performer to remove.
                UserMessage.ShowWarning(Application.Contracts.Localization.CurrentActivityPerformerIsNotSpecified);
                return false;
            }

            return true;
        }

        protected override void ExecuteAction()
        {
            var persistenceService = m_servicesConfiguration.PersistenceService.Invoke(null, m_workflowInstance);
            var userId = m_userManager.GetCurrentUserInfo().ID.ToString();

            // The state's current ticket identifies the activity being cleared, and the current
            // user's id is passed along with it.
            if (persistenceService.ClearUser(m_workflowState.GetCurrentTicket(), userId))
            {
                UserMessage.ShowInfo(Data.Message.GetValue(this));
            }
            else
            {
                Logger.LogError(LogComponent, Resources.Lang.Web.BladPodczasWykonywaniaAkcjiPrzezUzytkownika0NaProcesie1Czynnosci2Kontekscie3ProcesBylJuzWInnymStanie, null, userId, m_workflowInstance, m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp);
                UserMessage.ShowError(Resources.Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad);
            }

        }
    }
}
