/*
 * Serves an access-denied page. It empties the master form and then, after the base pre-render
 * work, shows a shield message through UserMessage with the localized access-denied text.
 */
using System.Collections.Generic;
using System.Web.UI;

using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Pages;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
	public class RightUnavaliable : PageHandlers.Handler<PageHandlers.RightUnavaliableHandler>
	{

		public override string RelativeVirtualPath { get { return "~/Pages/RightUnavailable.aspx";} }

		protected override List<Control> CreateControls()
		{
            // The list is empty rather than null, so Handler clears the master form and no default
            // markup remains.
            return new List<Control>();
		}

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // The message is shown after base.OnPreRender has run for the page.
            UserMessage.ShowShield(Localization.AccessDeniedToViewThisPage);
        }
    }
}
