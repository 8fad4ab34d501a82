/*
 * Lets the user pick a performer for the current workflow activity from a list popup, then assigns
 * that performer. ExecuteAction works in two passes. On the first pass no selection is stored yet,
 * so it stores a new GUID in the form viewer's view state and registers a script that opens a
 * relation popup over the configured list. The popup's callback invokes VBP.Click with this
 * action's id. On the next pass the selection, a string array in session under that GUID, is read.
 * Both entries are cleared and the first id is sent to the persistence service, together with
 * m_reassign set earlier by IsAllowed.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Extensions;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.WorkflowStateMachine;
using RelationBoxPopupArgs = RentaRel.BusinessPlatform.Lists.ActionData.RelationBoxPopupArgs;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ChooseUserOnWorkflowAction : UserOnWorkflowActionBase<ChooseUserOnWorkflowActionData>
    {
        public ChooseUserOnWorkflowAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowServicesConfiguration a_servicesConfiguration, IUserManager a_userManager) : base(a_workflowInstanceInformation, a_servicesConfiguration, a_userManager)
        {
        }

        /// <summary>
        /// View state key under which the GUID linking the popup selection to this action is kept.
        /// </summary>
        private const string REL_GUID = "REL_GUID";
        bool? m_reassign;

        protected override bool IsAllowed()
        {
            if (!base.IsAllowed())
                return false;

            // Null when Reassign is empty. Otherwise true accepts only an activity that already
            // has a performer, and false accepts only one without.
            m_reassign = Data.Reassign.IsNullOrEmpty() ? null : (bool?) Data.Reassign.GetValue(this) ;

            // je¿eli isStartUserChoice a osoba jest przypisana - to uprawniona - w przeciwnym wypadku nie uprawniona
            if(m_reassign != null && string.IsNullOrEmpty(m_workflowState.UserId) == m_reassign)
            {
                // Example: a true flag with no assigned user shows the not-specified warning, and
                // a false flag with an assigned user shows the already-specified warning.
                UserMessage.ShowWarning(Application.Contracts.Localization.Get(m_reassign.Value ? Core.VersionServer.Predefined.System.Loc.CurrentActivityPerformerIsNotSpecified : Core.VersionServer.Predefined.System.Loc.CurrentActivityPerformerIsAlreadySpecified));
                return false;
            }
            return true;
        }

        protected override void ExecuteAction()
        {
            var guid = Context.FormViewer.GetFromViewState(REL_GUID);
            // Session is read only when a GUID is in view state. A missing entry and a value that
            // is not a string array both lead to opening the popup.
            var ret = (guid == null ? null : Context.CurrentPage.Session[guid.ToString()]) as string[];

            if (ret == null)
            {
                //pobranie nazwy pokazania zagniezdzonego okna
                var key = Guid.NewGuid();
                // The GUID is stored before the popup opens so the following pass can find the
                // selection under it.
                Context.FormViewer.AddToViewState(REL_GUID, key);
                //otworzenie okna
                var relArgs = new RelationBoxPopupArgs()
                {
                    WindowHeight = Data.PopupHeight,
                    WindowWidth = Data.PopupWidth,
                    ObjectToRefresh = Common.Navigation.Interfaces.ObjectsToRefresh.None,
                    PopupType = PopupType.Standard,
                };
                // Single selection only, and RelationElementKey ties the selection to the GUID. In
                // the callback format, {1} is the window script that ReloadsHelper picks for these
                // popup arguments and {0} is the action id.
                var changeRelationNavigationData = new ChangeRelationNavigationData()
                {
                    ListId = Data.List.GetValue(this),
                    RelationElementKey = key,
                    AllowMultipleSelection = false,
                    Callback = new Callback(string.Format("{1}.VBP.Click('{0}');", Data.Id, ReloadsHelper.GetCorrectWindowScript(relArgs))),
                };

                // FakeControl supplies a unique client id for the registration. The leading
                // "return " is stripped from the returned code so it runs as a plain statement at
                // DOM ready.
                var relNavigationCode = ObjectBuilder.GetInstance<IPopupBuilder<ChangeRelationNavigationData>>().RegisterJsMethodAndReturnName(changeRelationNavigationData, relArgs, new FakeControl(), this).Replace("return ", String.Empty);

                JsArgumentsHelper.AddDomReady(Context.CurrentPage, relNavigationCode);
            }
            else
            {
                // Both entries are cleared before the update is attempted, so the next call starts
                // a fresh selection whether or not the update succeeds.
                Context.FormViewer.AddToViewState(REL_GUID, null);
                Context.CurrentPage.Session.Remove(guid.ToString());

                var persistenceService = m_servicesConfiguration.PersistenceService.Invoke(null, m_workflowInstance);
                var userId = m_userManager.GetCurrentUserInfo().ID.ToString();
                var chosenUserId = ret[0];

                // The ticket pairs the current operation with the worker stamp. Only a successful
                // update copies the chosen id into the cached state.
                if (persistenceService.UpdateUser(new Ticket(m_workflowState.CurrentOperation, m_workflowState.CurrentWorkerStamp), userId, chosenUserId, m_reassign))
                {
                    UserMessage.ShowInfo(Data.Message.GetValue(this));
                    m_workflowState.UserId = chosenUserId;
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
        /// Control with a client id of the form "Fake_" followed by a GUID in N format (32 hex
        /// digits, no hyphens). Each instance gets a new GUID.
        /// </summary>
        private class FakeControl : Control
        {
            public override string ClientID { get; } =
                string.Format(@"Fake_{0:N}", Guid.NewGuid());
        }
    }
}
