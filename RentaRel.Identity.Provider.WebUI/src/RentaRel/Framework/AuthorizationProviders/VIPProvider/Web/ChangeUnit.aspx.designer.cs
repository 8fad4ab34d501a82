namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class ChangeUnit
    {
        protected global::System.Web.UI.WebControls.DropDownList m_ddlProfileLst;

        protected global::System.Web.UI.WebControls.Button m_btCheckProfile;

        protected global::System.Web.UI.WebControls.Button m_btBack;
    }
}
