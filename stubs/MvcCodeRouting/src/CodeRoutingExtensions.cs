// Stand-in for MvcCodeRouting's registration (package MvcCodeRouting, not served): maps the routes
// of a root controller and the controllers in its namespace, and makes the view engines look for a
// controller's views in the folder of its route ("Account/LogIn") instead of its plain name.
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;

namespace MvcCodeRouting {
  public static class CodeRoutingExtensions {
    /// <summary>
    /// Adds one route per controller: the root controller's at the base URL and, unless RootOnly, one for each
    /// public controller of its assembly whose namespace is the root's or below it.
    /// </summary>
    public static void MapCodeRoutes(this RouteCollection a_routes, Type rootController, CodeRoutingSettings settings) {
      // The parameter names are those callers pass by name.
      var a_rootController = rootController;
      var a_settings = settings;
      if (a_routes == null)
        throw new ArgumentNullException(nameof(a_routes));
      if (a_rootController == null)
        throw new ArgumentNullException(nameof(a_rootController));
      settings = a_settings ?? new CodeRoutingSettings();
      var rootNamespace = a_rootController.Namespace ?? string.Empty;

      a_routes.Add(new CodeRoute(a_rootController, new string[0], true, settings.RouteFormatter));
      if (settings.RootOnly)
        return;

      var controllers = a_rootController.Assembly.GetTypes()
        .Where(a_type => a_type != a_rootController && a_type.IsPublic && a_type.IsClass && !a_type.IsAbstract
                         && typeof(IController).IsAssignableFrom(a_type)
                         && a_type.Name.EndsWith("Controller", StringComparison.Ordinal)
                         && a_type.Namespace != null
                         && (a_type.Namespace == rootNamespace || a_type.Namespace.StartsWith(rootNamespace + ".", StringComparison.Ordinal)))
        .OrderBy(a_type => a_type.FullName, StringComparer.Ordinal);
      foreach (var controller in controllers) {
        var baseRoute = controller.Namespace.Length == rootNamespace.Length
          ? new string[0]
          : controller.Namespace.Substring(rootNamespace.Length + 1).Split('.');
        a_routes.Add(new CodeRoute(controller, baseRoute, false, settings.RouteFormatter));
      }
    }

    /// <summary>
    /// Wraps every engine of the collection so that code-routed controllers find their views in their route's folder.
    /// </summary>
    public static void EnableCodeRouting(this ViewEngineCollection a_engines) {
      if (a_engines == null)
        throw new ArgumentNullException(nameof(a_engines));
      for (var i = 0; i < a_engines.Count; i++) {
        if (!(a_engines[i] is CodeRoutingViewEngine))
          a_engines[i] = new CodeRoutingViewEngine(a_engines[i]);
      }
    }
  }

  /// <summary>
  /// Asks the wrapped engine with the route's views folder in place of the controller name.
  /// </summary>
  public class CodeRoutingViewEngine : IViewEngine {
    public CodeRoutingViewEngine(IViewEngine a_inner) {
      Inner = a_inner ?? throw new ArgumentNullException(nameof(a_inner));
    }

    public IViewEngine Inner { get; }

    public ViewEngineResult FindPartialView(ControllerContext a_context, string a_partialViewName, bool a_useCache) =>
      WithViewsLocation(a_context, () => Inner.FindPartialView(a_context, a_partialViewName, a_useCache));

    public ViewEngineResult FindView(ControllerContext a_context, string a_viewName, string a_masterName, bool a_useCache) =>
      WithViewsLocation(a_context, () => Inner.FindView(a_context, a_viewName, a_masterName, a_useCache));

    public void ReleaseView(ControllerContext a_context, IView a_view) => Inner.ReleaseView(a_context, a_view);

    private static ViewEngineResult WithViewsLocation(ControllerContext a_context, Func<ViewEngineResult> a_find) {
      var location = a_context.RouteData.DataTokens[CodeRoute.VIEWS_LOCATION_TOKEN] as string;
      if (location == null)
        return a_find();
      var values = a_context.RouteData.Values;
      var controller = values["controller"];
      values["controller"] = location;
      try {
        return a_find();
      }
      finally {
        values["controller"] = controller;
      }
    }
  }
}
