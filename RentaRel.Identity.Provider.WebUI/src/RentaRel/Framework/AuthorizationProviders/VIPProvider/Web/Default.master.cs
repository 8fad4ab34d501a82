/*
 * Master page whose ThemeName reads AppTheme through Request[], which searches the query string,
 * form, cookies and server variables, and falls back to "Default".
 */
using System;
using System.Web.UI;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class Default : MasterPage
    {
        protected String ThemeName
        {
            get
            {
               return Request["AppTheme"] == null ? "Default" : Request["AppTheme"];
            }
        }

        protected void Page_Load(Object a_sender, EventArgs a_eventArgs)
        {
        }
    }
}
