using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.Configs.Attributes;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Framework.Mvc.Localization;

// Start-up registration runs only the configs of the Global.asax assembly whose name is the
// config's namespace, so a test site's configs live in the namespace named after this assembly.
namespace RentaRel.Tests
{
  public class TestLanguagesConfig : LanguagesConfigBase<TestLanguagesConfig>
  {
  }

  public class TestRouteConfig : RouteConfigBase<TestRouteConfig>, IRouteConfig
  {
    public static readonly List<string> Calls = new List<string>();

    public override RouteMapSettings[] RootControllers => new RouteMapSettings[0];

    public void RegisterRoutes(RouteCollection routeCollection)
    {
      Calls.Add(nameof(TestRouteConfig));
      RegisterRoutesBase(routeCollection);
    }
  }

  [Order(0)]
  public class TestEarlyRouteConfig : IRouteConfig
  {
    public void RegisterRoutes(RouteCollection routeCollection) => TestRouteConfig.Calls.Add(nameof(TestEarlyRouteConfig));
  }

  public class TestViewEngineConfig : ViewEngineConfigBase<TestViewEngineConfig>, IViewEngineConfig
  {
    public void RegisterViewEngines() => RegisterViewEnginesBase();
  }

  public class TestFilterConfig : FilterConfigBase<TestFilterConfig>, IFilterConfig
  {
    public void RegisterFilters(GlobalFilterCollection globalFilterCollection) => RegisterFiltersBase(globalFilterCollection);
  }
}

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  /// <summary>
  /// A config outside the namespace named after the Global.asax assembly.
  /// </summary>
  public class ForeignRouteConfig : RouteConfigBase<ForeignRouteConfig>
  {
    public override RouteMapSettings[] RootControllers => new RouteMapSettings[0];
  }
}
