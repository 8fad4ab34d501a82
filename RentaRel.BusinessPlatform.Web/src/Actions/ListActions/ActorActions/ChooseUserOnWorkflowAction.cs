/*
 * List-view variant of picking a workflow performer through a relation popup. It follows the same
 * two-pass flow. The first pass stores a GUID in the list viewer's view state and opens the popup,
 * passing the first selected list element as parent. A later pass finds the chosen ids in session
 * under that GUID, clears both entries and updates the performer with the first id. Unlike the
 * form variant, the assignment check reads the user id from the workflow variables, the ticket
 * comes from GetCurrentTicket, and success does not change the cached state. IsAllowed sets
 * m_reassign, which ExecuteAction then passes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Lists.Controls;
using RentaRel.BusinessPlatform.Lists.Controls.ListViewerParts;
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
    public class ChooseUserOnWorkflowAction : UserOnWorkflowActionBase<ChooseUserOnWorkflowActionData>
    {
        public ChooseUserOnWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager) : base(a_workflowInstanceInformation, a_servicesConfiguration, a_userManager)
        {
        }

        /// <summary>
        /// View state key holding the GUID that links the popup's selection to this action.
        /// </summary>
        private const string REL_GUID = "REL_GUID";
        bool? m_reassign;

        protected override bool IsAllowed()
        {
            if (!base.IsAllowed())
                return false;

            // Null when Reassign is empty. True then accepts only an activity with an assigned
            // user, and false only one without.
            m_reassign = Data.Reassign.IsNullOrEmpty() ? null : (bool?)Data.Reassign.GetValue(this);

            // je¿eli isStartUserChoice a osoba jest przypisana - to uprawniona - w przeciwnym wypadku nie uprawniona
            if (m_reassign != null && string.IsNullOrEmpty(m_workflowState.GetVariables().GetUserId()) == m_reassign)
            {
                // Example: Reassign false while the variables already hold a user id gives false
                // equals false, so the already-specified warning is shown and the action is
                // refused.
                UserMessage.ShowWarning(Application.Contracts.Localization.Get(m_reassign.Value ? Core.VersionServer.Predefined.System.Loc.CurrentActivityPerformerIsNotSpecified : Core.VersionServer.Predefined.System.Loc.CurrentActivityPerformerIsAlreadySpecified));
                return false;
            }

            return true;
        }

        protected override void ExecuteAction()
        {
            var guid = Context.ListViewer.GetFromViewstate(REL_GUID);
            // Session is consulted only when a GUID exists in view state. A missing entry and a
            // value that is not a string array both lead to opening the popup.
            var ret = (guid == null ? null : Context.CurrentPage.Session[guid.ToString()]) as string[];

            if (ret == null)
            {
                //pobranie nazwy pokazania zagniezdzonego okna
                var key = Guid.NewGuid();
                // Stored before the popup is built so that the popup's callback run can find the
                // selection under this key.
                Context.ListViewer.AddToViewstate(REL_GUID, key);
                //otworzenie okna
                var relArgs = new RelationBoxPopupArgs
                {
                    WindowHeight = Data.PopupHeight,
                    WindowWidth = Data.PopupWidth,
                    ObjectToRefresh = Common.Navigation.Interfaces.ObjectsToRefresh.None,
                    PopupType = PopupType.Standard,
                };
                // ParentId is the first selected list element, or the default value when nothing
                // is selected. Only one user may be chosen, and the callback invokes VBP.Click
                // with this action's id in the window that ReloadsHelper picks.
                var changeRelationNavigationData = new ChangeRelationNavigationData
                {
                    ListId = Data.List.GetValue(this),
                    ParentId = Context.SelectedElements.FirstOrDefault(),
                    RelationElementKey = key,
                    AllowMultipleSelection = false,
                    Callback = new Callback(string.Format("{1}.VBP.Click('{0}');", Data.Id, ReloadsHelper.GetCorrectWindowScript(relArgs))),
                };
                // The "return " prefix is removed so the registered call runs as a statement when
                // added to DOM ready.
                var relNavigationCode = ObjectBuilder.GetInstance<IPopupBuilder<ChangeRelationNavigationData>>().RegisterJsMethodAndReturnName(changeRelationNavigationData, relArgs, new FakeControl(), this).Replace("return ", String.Empty);

                JsArgumentsHelper.AddDomReady(Context.CurrentPage, relNavigationCode);
            }
            else
            {

                ////obs≥uga procesu
                Context.ListViewer.AddToViewstate(REL_GUID, null);
                // View state and session are both cleared before the update, so the next call
                // starts a new selection regardless of the outcome.
                Context.CurrentPage.Session.Remove(guid.ToString());

                var persistenceService = m_servicesConfiguration.PersistenceService.Invoke(null, m_workflowInstance);
                var userId = m_userManager.GetCurrentUserInfo().ID.ToString();
                // Only the first selected id is assigned.
                var chosenUserId = ret[0];

                // The ticket comes from the workflow state's current ticket rather than being
                // built from the operation and worker stamp.
                if (persistenceService.UpdateUser(m_workflowState.GetCurrentTicket(), userId, chosenUserId, m_reassign))
                {
                    UserMessage.ShowInfo(Data.Message.GetValue(this));
                }
                else
                {
                    // On failure the user, instance, operation and worker stamp are logged, and a
                    // generic error is shown.
                    Logger.LogError(LogComponent, Resources.Lang.Web.BladPodczasWykonywaniaAkcjiPrzezUzytkownika0NaProcesie1Czynnosci2Kontekscie3ProcesBylJuzWInnymStanie, null, userId, m_workflowInstance, m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp);
                    UserMessage.ShowError(Resources.Lang.Web.NieUdaloSieWykonacAkcjiProcesZwrocilNieznanyBlad);
                }
            }
        }

        /// <summary>
        /// Control with a client id of "Fake_" followed by a new GUID in N format (32 hex digits,
        /// no hyphens) for each instance.
        /// </summary>
        private class FakeControl : Control
        {
            public override string ClientID { get; } =
                string.Format(@"Fake_{0:N}", Guid.NewGuid());
        }
    }
}
