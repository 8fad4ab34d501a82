/*
 * Before the application starts, installs a view engine serving Razor views compiled into this
 * assembly, ranked ahead of other engines.
 */
using System.Web.Mvc;
using System.Web.WebPages;
using RazorGenerator.Mvc;
using RentaRel.Scheduler.Web;
using RentaRel.Scheduler.Web.Features.Scheduler;

[assembly: WebActivatorEx.PreApplicationStartMethod(typeof (RazorGeneratorMvcStart), "Start")]

namespace RentaRel.Scheduler.Web
{
  /// <summary>Contains the RazorGenerator start class.</summary>
  public static class RazorGeneratorMvcStart
  {
    /// <summary>Starts RazorGenerator.</summary>
    public static void Start()
    {
      // Physical view files replace compiled ones only when newer and the current request is
      // local; with no current request, compiled views are used.
      PrecompiledMvcEngine engine = new PrecompiledMvcEngine(typeof (RazorGeneratorMvcStart).Assembly){ UsePhysicalViewsIfNewer = System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Request.IsLocal };
      // Index 0 makes this engine the first one consulted.
      ViewEngines.Engines.Insert(0, engine);
      // Also lets precompiled pages resolve through virtual paths.
      VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);

    }
  }
}
