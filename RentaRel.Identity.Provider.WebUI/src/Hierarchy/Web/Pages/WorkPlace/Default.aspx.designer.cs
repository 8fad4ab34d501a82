namespace Hierarchy.Web.Pages.WorkPlace
{
	public partial class Default
	{
		protected global::RentaRel.Identity.Provider.WebControls.HierarchyModule.WorkPlace.WorkPlaceNavigationControl m_navigator;
	}
}
