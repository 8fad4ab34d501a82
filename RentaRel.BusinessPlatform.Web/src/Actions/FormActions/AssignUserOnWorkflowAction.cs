/*
 * Assigns a chosen user as performer of the current activity of a workflow instance. IsAllowed
 * first defers to the base check. It then evaluates the optional Reassign flag into m_reassign and
 * refuses, with a warning, when the current assignment does not match that flag. ExecuteAction
 * relies on m_reassign having been set by IsAllowed. It asks the persistence service to update the
 * performer for the current operation and worker stamp, and on success shows the configured
 * message and updates the cached state.
 */
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Extensions;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class AssignUserOnWorkflowAction : UserOnWorkflowActionBase<AssignUserOnWorkflowActionData>
    {
        public AssignUserOnWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager) : base(a_workflowInstanceInformation, a_servicesConfiguration, a_userManager)
        {
        }

        /// <summary>
        /// Null when no Reassign value is configured. It is set in IsAllowed and passed on to
        /// UpdateUser.
        /// </summary>
        private bool? m_reassign;

        protected override bool IsAllowed()
        {
            if (!base.IsAllowed())
                return false;

	        m_reassign = Data.Reassign.IsNullOrEmpty() ? null : (bool?) Data.Reassign.GetValue(this);

            // je¿eli isStartUserChoice a osoba jest przypisana - to uprawniona - w przeciwnym wypadku nie uprawniona
            if (m_reassign != null && string.IsNullOrEmpty(m_workflowState.UserId) == m_reassign)
            {
                // Example: Reassign true with no user assigned (IsNullOrEmpty true equals true)
                // warns that the performer is not specified. Reassign false with a user already
                // assigned (false equals false) warns that one is already specified. A null flag
                // skips the check.
                UserMessage.ShowWarning(Application.Contracts.Localization.Get(m_reassign.Value ? Core.VersionServer.Predefined.System.Loc.CurrentActivityPerformerIsNotSpecified : Core.VersionServer.Predefined.System.Loc.CurrentActivityPerformerIsAlreadySpecified));
                return false;
            }

            return true;
        }

        protected override void ExecuteAction()
        {
            var persistenceService = m_servicesConfiguration.PersistenceService.Invoke(null, m_workflowInstance);
            var userId = m_userManager.GetCurrentUserInfo().ID.ToString();
            var chosenUserId = Data.UserId.GetValue(this);

            // The ticket pairs the current operation with the worker stamp. The current user's id
            // is passed alongside the chosen user id.
            if (persistenceService.UpdateUser(new Ticket(m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp), userId, chosenUserId, m_reassign))
            {
                UserMessage.ShowInfo(Data.Message.GetValue(this));
                // The cached state is updated only after the persistence call succeeds, so later
                // checks in the same request see the new performer.
                m_workflowState.UserId = chosenUserId;
            }
            else
            {
                // On failure the user, instance, operation and worker stamp are logged, a generic
                // error is shown, and the cached user id is left unchanged.
                Logger.LogError(LogComponent, Resources.Lang.Web.BladPodczasWykonywaniaAkcjiPrzezUzytkownika0NaProcesie1Czynnosci2Kontekscie3ProcesBylJuzWInnymStanie, null, userId, m_workflowInstance, m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp);
                UserMessage.ShowError(Resources.Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad);
            }
        }
    }
}
