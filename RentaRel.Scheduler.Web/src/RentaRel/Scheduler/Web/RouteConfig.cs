/*
 * Maps URL routes from controller code, rooted at the scheduler controller. RouteConfig ignores
 * .axd handler requests, maps the scheduler routes with the shared formatter, then adds the base
 * routes. RouteConfigMvc maps only the root controller's routes with the same formatter.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcCodeRouting;
using Unity;
using RentaRel.Framework;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.Configs.Attributes;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Scheduler.Web.Features.Scheduler;

namespace RentaRel.Scheduler.Web
{
    public class RouteConfig : RouteConfigBase<RouteConfig>, IRouteConfig
    {
        /// <summary>
        /// A fresh empty array, so this site declares no extra root controllers.
        /// </summary>
        public override RouteMapSettings[] RootControllers { get { return new RouteMapSettings[0]; } }

        public void RegisterRoutes(RouteCollection routes)
        {
            // Keeps .axd resource requests, such as WebResource.axd, out of MVC routing so their
            // handlers serve them.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapCodeRoutes
            (
                rootController: typeof(SchedulerController),
                settings: new CodeRoutingSettings
                {
                    RouteFormatter = RouteMapSettings.RouteFormatterFunc
                }
            );
            // The framework's root controllers after the site's own: redirects to them (home, forbidden)
            // find their routes through MvcNamespaces.RootNamespaces, which this sets.
            RegisterRoutesBase(routes);
        }
    }

    /// <summary>
    /// Marked with order 0 to run ahead of other ordered route configurations.
    /// </summary>
    [Order(0)]
    public class RouteConfigMvc : IRouteConfig
    {
        public void RegisterRoutes(RouteCollection routeCollection)
        {

            // RootOnly restricts mapping to the scheduler controller itself, skipping controllers
            // in sub-namespaces.
            routeCollection.MapCodeRoutes
            (
                rootController: typeof(SchedulerController),
                settings: new CodeRoutingSettings
                {
                    RootOnly = true,
                    RouteFormatter = RouteConfigBase<RouteConfig>.RouteMapSettings.RouteFormatterFunc
                }
            );
        }
    }
}
