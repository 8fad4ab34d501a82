/*
 * Code-behind for a page with no server-side behaviour; Page_Load is empty.
 */
using System;
using System.Web.UI;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class _Default : Page
    {
        protected void Page_Load(Object a_sender, EventArgs a_eventArgs)
        {
        }
    }
}
