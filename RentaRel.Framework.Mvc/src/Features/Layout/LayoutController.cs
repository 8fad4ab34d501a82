/*
 * Supplies layout pieces: localized resource strings for JavaScript, a horizontal menu partial and
 * a breadcrumbs partial.
 */
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Features.Layout.ViewModels;
using RentaRel.Framework.Mvc.Resources;
using RentaRel.Framework.Mvc.Localization;

namespace RentaRel.Framework.Mvc.Features.Layout
{
	public class LayoutController : MvcController
	{
		public string GetJavaScriptLangResources()
		{
			return LocalizationHelper.GetJavaScriptLangResources(typeof (Lang));
		}

		[ChildActionOnly]
		[OutputCache(Duration = 3600, VaryByCustom = "user")]
		[Authorize]
		[HttpGet]
		public ActionResult HorizontalMenu()
		{
			return PartialView(CreateMenuViewModel());
		}

		/// <summary>
		/// Returns an empty menu unless overridden. HorizontalMenu caches its output for 3600
		/// seconds, varied by the custom "user" key.
		/// </summary>
		protected virtual MenuViewModel CreateMenuViewModel()
		{
			return new MenuViewModel(new MenuItemViewModel[0]);
		}

		[ChildActionOnly]
		[Authorize]
		public ActionResult Breadcrumbs()
		{
			return PartialView("Breadcrumbs");
		}
	}
}
