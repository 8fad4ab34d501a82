/*
 * Authenticated page that frames another application: it reads AppId from the query, builds the
 * title from that application's title, and points the frame at ModuleRedirectHandler with the same
 * AppId, using the current scheme, authority and application path.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.WebControls;
using static RentaRel.Identity.Provider.WebControls.Impl.Cache;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace UserIntegration.Web.Pages
{
	public class VipModule : BasePage
	{
		protected VFrameControl _mVSFrame;

		public string SelectedModuleTitle { get; set; }

		public string RedirectUrl { get; set; }

		protected override void OnInit(EventArgs a_e)
		{
			base.OnInit(a_e);
			_mVSFrame.Text = UserIntegrationWeb.LoadingPleaseWait;

		}

		[PrincipalPermissionAttribute(SecurityAction.Demand, Authenticated = true)]
		protected void Page_Load(object sender, EventArgs e)
		{

			var l_appId = Page.Request.QueryString["AppId"];

			// new Guid throws when AppId is missing or malformed, so the frame URL is never set.
			SelectedModuleTitle = "VIP - " + MenuItems.GetApplicationTitleForKey(new Guid(l_appId));

			RedirectUrl = string.Format("{0}://{1}{2}/PageHandlers/ModuleRedirectHandler.ashx?AppId={3}", 
				HttpContext.Current.Request.Url.Scheme, 
				HttpContext.Current.Request.Url.Authority, 
				HttpContext.Current.Request.ApplicationPath,
				l_appId);

			_mVSFrame.Url = new Uri(RedirectUrl);
		}
	}
}
