/*
 * Index shows its own view when no route named "Default" is registered; otherwise it redirects to
 * that route with the values from GetRouteValueFromQueryString.
 */
using System.Web.Mvc;
using System.Web.Routing;
using RentaRel.Framework.Mvc.Filters.Attributes;

namespace RentaRel.Framework.Mvc.Features.Home
{
    public class HomeController : MvcController
    {
        [HttpGet, Permissions]
        public ActionResult Index()
        {
            if (RouteTable.Routes["Default"] == null)
            {
                return View();
            }
            return RedirectToRoute("Default", GetRouteValueFromQueryString());
        }
    }
}
