/*
 * Master page with head and main content placeholders inside one form; its load handler is empty,
 * so all content comes from the child pages.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace UserIntegration.Web
{
    public class Simple : MasterPage
    {
        protected HtmlHead _headMain;
        protected ContentPlaceHolder _headContentPlaceHolder;
        protected HtmlForm _form1;
        protected ContentPlaceHolder _mainContentPlaceHolder;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
