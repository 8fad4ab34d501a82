namespace Account.Web
{
    public partial class UserAccounts
    {
        protected global::RentaRel.Identity.Provider.WebControls.Account.UserAccountNavigation m_navigator;
    }
}
