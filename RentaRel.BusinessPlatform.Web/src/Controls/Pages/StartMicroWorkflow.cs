/*
 * Starts a micro-workflow while the page initializes and renders nothing else. The navigation data
 * is parsed from the query string. The activator is then called with the micro-workflow id, the
 * logged-in user's id and the Logic invoke type. No redirect follows, and CreateControls returns
 * an empty list, so the response is the master page with an empty form.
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

using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
	/// <summary>
	/// strona uruchamiająca mikroporces.
	/// </summary>
    public class StartMicroWorkflow : PageHandlers.Handler<PageHandlers.StartMicroWorkflowHandler>
	{
        /// <summary>
        /// Filled by TryParseQueryString in OnInit; its MicroWorkflowId supplies the id to
        /// activate.
        /// </summary>
        private StartMicroWorkflowNavigationData m_navigationData;
		#region Public Properties

		/// <summary>
		/// Zwraca względną adresację strony.
		/// </summary>
		public override string RelativeVirtualPath { get { return "~/Pages/StartMicroWorkflow.aspx";} }

		#endregion

        protected override void OnInit(EventArgs e)
        {
            // Base initialization runs before the query string is read.
            base.OnInit(e);

            #region pobierz dane nawigacyjne
            // If the parameters are missing or cannot be parsed, the request ends with an
            // exception carrying the localized message, and no workflow is activated.
            if (!NavigationManager.TryParseQueryString(out m_navigationData))
                throw new Exception(Lang.BrakParametruWymaganegoDoUruchomeniaMikroporcesu);
            #endregion

            #region uruchomienie microworkflow
            var loggerdInUser = ObjectBuilder.GetInstance<IUserInfo>();
            // Uses the four-argument form, with Guid.Empty first and the micro-workflow id second.
            // The user id is passed as a string.
            var activactionParams = new WorkflowActivationParameters(
                Guid.Empty,
                m_navigationData.MicroWorkflowId.Id,
                loggerdInUser.ID.ToString(),
                WorkflowInvokeType.Logic);

            var activator = ObjectBuilder.GetInstance<IWorkflowActivator>();
            // The activation result is not used.
            activator.Activate(activactionParams);
            #endregion

        }

		#region Protected Methods

        /// <summary>
        /// The list is empty rather than null, so Handler clears the master form.
        /// </summary>
        protected override List<Control> CreateControls()
        {
            // brak kontrolny inicjalizacyjnych
            return new List<Control>();
        }

		#endregion
	}
}
