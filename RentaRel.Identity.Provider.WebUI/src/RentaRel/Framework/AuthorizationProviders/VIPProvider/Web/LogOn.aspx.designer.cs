namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class LogOn
    {
        protected global::RentaRel.Framework.Web.WebControls.PageValidatorSummaryExt m_PagevalidatorsummaryText;

        protected global::RentaRel.Framework.Web.WebControls.EmptyControl m_emptyControl;

        protected global::RentaRel.Framework.AuthorizationProviders.Impl.Web.CommonControls.LogOnControl m_logOnControl;

        protected global::System.Web.UI.WebControls.Literal m_defaultCredentialsInfo;
    }
}
