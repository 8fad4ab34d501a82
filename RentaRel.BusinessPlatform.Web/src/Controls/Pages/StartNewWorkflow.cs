/*
 * Starts a new workflow instance during page init and sends the browser straight to it. The
 * workflow id is read from the query string through NavigationManager. The activator is called
 * with that id, the logged-in user's id and the Logic invoke type. The instance id and the
 * returned state then go into a WorkflowNavigationData, which drives the redirect. CreateControls
 * returns an empty list, so the form itself has no content.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Web.Workflow;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
    /// <summary>
    /// Strona inicjalizująca uruchomienie procesu.
    /// Alternatywą dla uruchomienia przez operację jest uruchomienie strony z parametrami.
    /// W parametrach musi zawierać się id procesu (Guid #).
    /// </summary>
    public class StartNewWorkflow : PageHandlers.Handler<PageHandlers.StartNewWorkflowHandler>
	{
        #region private fields

        /// <summary>
        /// Filled by TryParseQueryString in OnInit; it holds the WorkflowId used for activation.
        /// </summary>
        private StartNewWorkflowNavigationData m_navigationData;

        #endregion
		#region Public Properties

        /// <summary>
        /// Zwraca względną adresację strony.
        /// </summary>
        public override string RelativeVirtualPath { get { return "~/Pages/StartNewWorkflow.aspx"; } }

        #endregion

        #region main code
        protected override void OnInit(EventArgs e)
        {
            #region pobierz dane nawigacyjne
            // If the parameters are missing or cannot be parsed, the request ends with an
            // exception carrying the localized message, and no workflow is started.
            if (!NavigationManager.TryParseQueryString(out m_navigationData))
                throw new Exception(Lang.BrakParametruWymaganegoDoUruchomieniaProcesu);
            #endregion

            #region uruchomienie workflow
            var loggerdInUser = ObjectBuilder.GetInstance<IUserInfo>();
            // Uses the three-argument form: workflow id, user id as a string, and invoke type.
            var activactionParams = new WorkflowActivationParameters(
                m_navigationData.WorkflowId.Id,
                loggerdInUser.ID.ToString(),
                WorkflowInvokeType.Logic);

            var activator = ObjectBuilder.GetInstance<IWorkflowActivator>();
            // The returned value's Value property feeds the redirect's workflow state below.
            var stateRepresentation = activator.Activate(activactionParams);
            #endregion

            #region przekierowanie do utworzonej instancji procesu
            // InstanceId is read from the parameters object after Activate has run. The state is
            // built from the Value of Activate's result by SlimStateRepresentationFactory.
            NavigationManager.RedirectToElement(new WorkflowNavigationData
            {
                InstanceId = activactionParams.InstanceId,
                WorkflowState = SlimStateRepresentationFactory.Create(stateRepresentation.Value)
            },Context, false);
            #endregion
        }
        #endregion

        /// <summary>
        /// The list is empty rather than null, so Handler clears the master form's default content.
        /// </summary>
        protected override List<Control> CreateControls()
        {
            return new List<Control>();
        }
	}
}
