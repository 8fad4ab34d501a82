namespace Hierarchy.Web.Pages.UnitType
{
	public partial class Default
	{
		protected global::RentaRel.Identity.Provider.WebControls.HierarchyModule.UnitType.UnitTypeNavigationControl UnitTypeNavControl1;
	}
}
