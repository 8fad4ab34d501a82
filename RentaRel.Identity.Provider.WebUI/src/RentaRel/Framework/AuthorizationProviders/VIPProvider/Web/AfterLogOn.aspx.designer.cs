namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class AfterLogOn
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
