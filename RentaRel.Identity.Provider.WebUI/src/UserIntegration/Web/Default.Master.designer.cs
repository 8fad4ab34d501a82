namespace UserIntegration.Web
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder _headContentPlaceHolder;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::RentaRel.Framework.Web.WebControls.WebMenuControl _mWmWebMenu;

        protected global::RentaRel.Identity.Provider.WebUI.Components.UserMessageComponent m_comUserMessage;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder _mainContentPlaceHolder;
    }
}
