/*
 * Clears the performer assigned to the workflow's current activity. IsAllowed adds one check to
 * the base checks: the cached workflow state must already name a user. ExecuteAction asks the
 * persistence service to clear that user, identifying the activity by a ticket built from the
 * current operation and worker stamp, and passes the current user's ID. On success it shows the
 * configured message and nulls the cached UserId so the local state matches the store; on failure
 * it logs the context and shows a generic error.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ClearUserOnWorkflowAction : UserOnWorkflowActionBase<ClearUserOnWorkflowActionData>
    {
        public ClearUserOnWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager)
            : base(a_workflowInstanceInformation, a_servicesConfiguration, a_userManager)
        {
        }

        protected override bool IsAllowed()
        {
            if (!base.IsAllowed())
            {
                return false;
            }

            // Without a performer there is nothing to clear, so the action is refused with a
            // warning instead of calling the persistence service.
            if (string.IsNullOrEmpty(m_workflowState.UserId))
            {
                UserMessage.ShowWarning(Localization.CurrentActivityPerformerIsNotSpecified, string.Empty);
                return false;
            }

            return true;
        }

        protected override void ExecuteAction()
        {
            var persistenceService = m_servicesConfiguration.PersistenceService(null, m_workflowInstance);
            var userId = m_userManager.GetCurrentUserInfo().ID.ToString();
            // A false result means the ticket no longer matched the stored state, which the logged
            // message describes as the process already being in another state.
            if (persistenceService.ClearUser(new WorkflowStateMachine.Ticket(m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp), userId))
            {
                UserMessage.ShowInfo(Data.Message.GetValue(this));
                // Reset only after the store confirmed the change, so a failed call leaves the
                // cached performer in place.
                m_workflowState.UserId = null;
            }
            else
            {
                Logger.LogError( LogComponent, Resources.Lang.Web.BladPodczasWykonywaniaAkcjiPrzezUzytkownika0NaProcesie1Czynnosci2Kontekscie3ProcesBylJuzWInnymStanie, null,userId,m_workflowInstance,m_workflowState.CurrentOperation,m_workflowState.CurrentWorkerStamp );
                UserMessage.ShowError(Resources.Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad, string.Empty);
            }
        }
    }
}
