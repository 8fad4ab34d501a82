/*
 * Carries the RestrictedUrl shown on the forbidden page.
 */
using RentaRel.Framework.Mvc.ViewModels;

namespace RentaRel.Framework.Mvc.Features.SpecialPages.Forbidden.Models
{
	public class ForbiddenViewModel: ViewModel
    {
		public string RestrictedUrl { get; set; }
    }
}
