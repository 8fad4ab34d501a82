namespace Hierarchy.Web.Pages.HierarchyImportExport
{
	public partial class _default
	{
		protected global::RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyImportExport.HierarchyImportExportNavigationControl HierarchyImportExportNavigationControl1;
	}
}
