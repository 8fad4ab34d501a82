/*
 * Hosts a WorkflowViewer as the displayed element and a WebServiceProxyControl beside it, both
 * added to the control tree in OnInit after the base initialization. InitControl lets the base run
 * first, then rejects navigation data that is not WorkflowNavigationData or that has an empty
 * instance id. SwitchForm moves the current state into PreviousWorkflowState, sets the new one and
 * hands the whole DisplayInfo to the viewer. GetErrorContext turns the instance, its state and the
 * displayed form into string pairs. When view state is loaded after a server transfer, the stored
 * worker stamp is compared with the live one.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using RentaRel.BusinessPlatform.Web.Controls.Navigation;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using RentaRel.BusinessPlatform.Web.Resources;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.Framework;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Interfaces;
using RentaRel.VersionServer;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.WorkflowStateMachine;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
    public class NavigableWorkflowViewer : ElementViewerNavigationControl<RentaRel.BusinessPlatform.Web.Workflow.WorkflowViewer, WorkflowNavigationData> , IWorkflowNavigationControl
    {
        private WorkflowViewer m_dfDisplay = new WorkflowViewer();
        private WebServiceProxyControl WebServiceProxyControl1 = new WebServiceProxyControl();

        public override Guid NavigationElementId
        {
            // Falls back to Guid.Empty while DisplayInfo is null.
            get { return DisplayInfo?.InstanceId ?? Guid.Empty; }
        }

        public override WorkflowViewer View
        {
            get { return m_dfDisplay; }
        }

        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            Controls.Add(m_dfDisplay);

            // The leading spaces in the type name are kept as given.
            WebServiceProxyControl1.Classpath = " RentaRel.BusinessPlatform.Web.Services.JSon.RefreshFormService,  RentaRel.BusinessPlatform.Web";
            Controls.Add(WebServiceProxyControl1);
        }

        /// <summary>
        /// The previous state is kept before the new one is set, so the viewer can compare the two.
        /// </summary>
        public void SwitchForm(SlimStateRepresentation a_newState, string actionText = null)
        {
            // A null or empty actionText shows no message, and the state switch still happens.
            if (!String.IsNullOrEmpty(actionText))
            {
                UserMessage.ShowInfo(actionText);
            }

            // DisplayInfo is dereferenced without a null check, so SwitchForm must only be called
            // after navigation data has been set.
            DisplayInfo.PreviousWorkflowState = DisplayInfo.WorkflowState;
            DisplayInfo.WorkflowState = a_newState;
            View.SwitchElement(DisplayInfo);
        }

        public override void InitControl(EventArgNavigation a_navigationArg)
        {
            base.InitControl(a_navigationArg);

            // Rejects navigation data of another type, or with an empty instance id, before the
            // control is used.
            var navigationData = a_navigationArg as WorkflowNavigationData;
            if (navigationData == null)
            {
                throw new ArgumentException(Lang.Web.NiewlasciwieOkresloneParametryNawigacyjneDlaProcesu);
            }

            if (navigationData.InstanceId == Guid.Empty)
            {
                throw new ArgumentNullException("WorkflowInstanceId", Lang.Web.NiePodanyIdentyfikatorProcesuDoWyswietlenia);
            }
        }

        public Dictionary<string, string> GetErrorContext()
        {
            var context = new Dictionary<string, string>();
            // With no DisplayInfo the returned dictionary is empty.
            if (DisplayInfo != null)
            {
                // Values read from WorkflowState are added as they are and may be null.
                context.Add("WorkflowInstanceId", DisplayInfo.InstanceId.ToString());

                if (DisplayInfo.WorkflowState != null)
                {
                    context.Add("WorkflowCurrentOperation", DisplayInfo.WorkflowState.CurrentOperation);
                    // CurrentStatus is converted with ToString, while the operation and stamp are
                    // stored as they are.
                    context.Add("WorkflowStatus", DisplayInfo.WorkflowState.CurrentStatus.ToString());
                    context.Add("WorkflowCurrentStamp", DisplayInfo.WorkflowState.CurrentWorkerStamp);

                    // Form keys are added only when the workflow state is present as well.
                    if (DisplayInfo.CurrentFormInformation != null)
                    {
                        // A null FormId or ElementId is replaced by a localized placeholder text,
                        // so both form keys always get a value once CurrentFormInformation exists.
                        context.Add("WorkflowDisplayedFormId", DisplayInfo.CurrentFormInformation.FormId != null ? DisplayInfo.CurrentFormInformation.FormId.Id.ToString() : Lang.Web.BrakFormularza);
                        context.Add("WorkflowDisplayedFormElementId", DisplayInfo.CurrentFormInformation.ElementId != null ? DisplayInfo.CurrentFormInformation.ElementId.ToString() : Lang.Web.BrakElementuDanych);
                    }
                }
            }
            return context;
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            // After a server transfer the view state may be stale. If the stored worker stamp
            // differs from the live one, the state is reset and the page is reloaded; Redirect
            // with true ends the request.
            if (RequestHelper.IsTransferred)
            {
                // Reads the live state by instance id through the IWorkflowInstanceInformation
                // from ObjectBuilder. DisplayInfo and its WorkflowState must already be restored
                // by base.LoadViewState.
                var currentWorkflowState = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>().GetWorkflowState(DisplayInfo.InstanceId);
                if (DisplayInfo.WorkflowState.CurrentWorkerStamp != currentWorkflowState.CurrentWorkerStamp)
                {
                    // The stored state is replaced by one built from null before the redirect.
                    DisplayInfo.WorkflowState = SlimStateRepresentationFactory.Create(null);

                    Response.Redirect(Page.Request.Url.ToString(), true);
                }
            }
        }
    }
}
