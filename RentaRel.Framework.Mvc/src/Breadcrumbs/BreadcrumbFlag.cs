/*
 * Enumerates five breadcrumb flags with fixed integer values zero through four.
 */
namespace RentaRel.Framework.Mvc.Breadcrumbs
{
	public enum BreadcrumbFlag
	{
		BadUrl = 0,
		Remove = 1,
		Restore = 2,
		IntermediateLinkButton = 3,
		AddToFirstMenuItem = 4
	}
}
