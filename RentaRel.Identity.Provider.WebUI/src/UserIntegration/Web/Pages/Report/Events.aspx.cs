/*
 * Report events page with no logic of its own; its load demands role VIP_REP_VIEW, so other
 * callers get a security exception first.
 */
using System;
using System.Security.Permissions;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Report;
using RentaRel.Framework.Web;

namespace UserIntegration.Web.Pages.Report
{
	public class Events : BasePage
	{
		protected NavigationControl m_navigator;

		[PrincipalPermissionAttribute(SecurityAction.Demand, Role = "VIP_REP_VIEW")]
		protected void Page_Load(object a_sender, EventArgs a_e)
		{
		}
	}
}
