namespace RentaRel.Identity.Provider.WebControls.Role.Application
{
    using System.Web.UI.WebControls;
    
    
    public partial class AppsRoles
    {
        private readonly System.Web.UI.WebControls.Button m_ExcludeRoleButton;
        private readonly RentaRel.Identity.Provider.WebControls.Common.GridControlExt m_IncludedRolesGrid;
        private System.Web.UI.WebControls.Button m_back;
        private readonly Button m_IncludeRoleButton;

        private readonly RentaRel.Identity.Provider.WebControls.Common.GridControlExt m_ExcludedRolesGrid;
    }
}
