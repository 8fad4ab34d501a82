namespace Hierarchy.Web.Pages.HierarchyPerson
{
	public partial class _default
	{
		protected global::RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson.HierarchyPersonNavigationControl HierarchyPersonNavigationControl1;
	}
}
