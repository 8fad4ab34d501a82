namespace ProfileToHierarchy.Web
{
	public partial class _Default
	{
		protected global::RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.ProfileToUnitNavigation ProfileToUnitNavigation1;
	}
}
