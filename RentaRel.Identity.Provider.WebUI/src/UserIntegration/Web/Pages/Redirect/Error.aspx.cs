/*
 * Error page hosting an exception handler control; on load it only sets the base page's
 * GetClientInfo flag to false.
 */
using System;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace UserIntegration.Web.Pages.Redirect
{
	public class Error : BasePage
	{
		protected VExceptionHandler.ExceptionHandler m_ctlError;

		protected void Page_Load(object a_sender, EventArgs a_eventArgs)
		{
			GetClientInfo = false;
		}
	}
}
