namespace Hierarchy.Web.Pages.HierarchyUnit
{
	public partial class Default
	{
		protected global::RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyUnit.HierarchyUnitNavigationControl UnitHierarchyNavControl1;
	}
}
