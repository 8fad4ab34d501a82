namespace Hierarchy.Web.Pages.Unit
{
	public partial class Default
	{
		protected global::RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit.UnitNavigationControl m_navigator;
	}
}
