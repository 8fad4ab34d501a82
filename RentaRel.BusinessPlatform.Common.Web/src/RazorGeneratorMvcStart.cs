/*
 * Registers this assembly's precompiled Razor view engine ahead of every other engine, so its
 * views are found first.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace RentaRel.BusinessPlatform.Common.Web
{
    public static class RazorGeneratorMvcStart
    {
        public static void Start()
        {
            // Reads the current request, so Start must run while one is active; newer physical
            // view files win only for local requests.
            var engine = new RazorGenerator.Mvc.PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly)
            {
                UsePhysicalViewsIfNewer = System.Web.HttpContext.Current.Request.IsLocal
            };

            ViewEngines.Engines.Insert(0, engine);

            // StartPage lookups are done by WebPageBase
            System.Web.WebPages.VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);

        }
    }
}
