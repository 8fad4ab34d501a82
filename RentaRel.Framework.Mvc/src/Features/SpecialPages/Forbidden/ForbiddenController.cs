/*
 * Renders the forbidden page, anonymous users included, with the restricted URL model-bound from
 * the request into the view model.
 */
using System.Web.Mvc;
using MvcCodeRouting.Web.Mvc;
using RentaRel.Framework.Mvc.Features.SpecialPages.Forbidden.Models;

namespace RentaRel.Framework.Mvc.Features.SpecialPages.Forbidden
{
    public class ForbiddenController : MvcController
    {
        [HttpGet]
        [DefaultAction]
        [AllowAnonymous]
        public ActionResult Forbidden(ForbiddenViewModel model)
        {
            return View(model);
        }
    }
}
