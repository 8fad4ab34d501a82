/*
 * Contract for configuration code that registers routes into a supplied RouteCollection.
 */
using System.Web.Routing;

namespace RentaRel.Framework.Mvc.Configs.Interfaces
{
    public interface IRouteConfig
    {
        void RegisterRoutes(RouteCollection routeCollection);
    }
}
