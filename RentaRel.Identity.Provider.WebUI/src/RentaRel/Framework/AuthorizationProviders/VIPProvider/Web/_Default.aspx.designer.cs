namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class _Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
