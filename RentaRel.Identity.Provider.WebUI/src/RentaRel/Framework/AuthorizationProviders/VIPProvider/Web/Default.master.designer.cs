namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder _headContentPlaceHolder;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder _mainContentPlaceHolder;
    }
}
