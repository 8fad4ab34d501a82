/*
 * Puts views precompiled into this assembly first among the MVC view engines, so they are tried
 * before the others, and registers the same engine for start-page lookups. Physical view files
 * that are newer replace compiled ones only for local requests, which requires a live HttpContext
 * when Start runs.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using RazorGenerator.Mvc;
using WebActivatorEx;

namespace RentaRel.BusinessPlatform.Web;

public static class RazorGeneratorMvcStart
{
    public static void Start()
    {
        var engine = new PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly)
        {
            UsePhysicalViewsIfNewer = HttpContext.Current.Request.IsLocal
        };

        ViewEngines.Engines.Insert(0, engine);

        // StartPage lookups are done by WebPages. 
        VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);
    }
}
