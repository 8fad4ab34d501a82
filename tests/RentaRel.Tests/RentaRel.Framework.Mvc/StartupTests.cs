/*
 * Tests what site start-up registers: config order, namespace filtering of configs, code-based
 * routes with hyphenated URLs, URL generation from controller types, redirect white-listing, view
 * engine order and global filters. RegisteredSite runs once as a class fixture and sets up the
 * static RouteTable and ViewEngines that every test here reads. FakeRequest and FakeContext supply
 * only the members route matching needs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcCodeRouting;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.CustomViewEngines;
using RentaRel.Framework.Mvc.Exceptions;
using RentaRel.Framework.Mvc.Features.Account.ChangePassword;
using RentaRel.Framework.Mvc.Features.Home;
using RentaRel.Framework.Mvc.Filters.BusinessLimits;
using RentaRel.Framework.Mvc.Routing;
using Xunit;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  /// <summary>
  /// The site's start-up: the Global.asax assembly's configs registered by convention.
  /// </summary>
  public sealed class RegisteredSite
  {
    public RegisteredSite()
    {
      TestWeb.Security();
      TestWeb.SetGlobalAsaxType(typeof(TestGlobalAsax));
      // The route table is static for the process, so clearing it keeps routes from an earlier
      // registration out of these tests.
      RouteTable.Routes.Clear();
      Registration<RentaRel.Tests.TestRouteConfig>.Configure();
      Registration<RentaRel.Tests.TestViewEngineConfig>.Configure();
    }
  }

  [Collection("RentaRel.Framework.Mvc web")]
  public class StartupTests : IClassFixture<RegisteredSite>
  {
    /// <summary>
    /// Overrides only what route matching reads. The other HttpRequestBase members keep their base
    /// behaviour of throwing NotImplementedException.
    /// </summary>
    private sealed class FakeRequest : HttpRequestBase
    {
      private readonly string m_path;
      public FakeRequest(string a_path) { m_path = a_path; }
      public override string AppRelativeCurrentExecutionFilePath => m_path;
      public override string PathInfo => string.Empty;
      public override string ApplicationPath => "/";
    }

    private sealed class FakeContext : HttpContextBase
    {
      private readonly HttpRequestBase m_request;
      public FakeContext(string a_path) { m_request = new FakeRequest(a_path); }
      public override HttpRequestBase Request => m_request;
    }

    [Fact]
    public void Configure_RunsTheSitesConfigsInTheirOrder()
    {
      // Calls records the order in which the configs ran: the early config comes first, then the
      // route config. Take(2) ignores later entries.
      Assert.Equal(new[] { "TestEarlyRouteConfig", "TestRouteConfig" }, RentaRel.Tests.TestRouteConfig.Calls.Take(2));
    }

    [Fact]
    public void Configure_SkipsConfigsOutsideTheGlobalAsaxAssemblyNamespace()
    {
      var before = RouteTable.Routes.Count;

      Registration<ForeignRouteConfig>.Configure();

      // A config outside the Global.asax assembly's namespace is skipped, so the route count stays
      // the same.
      Assert.Equal(before, RouteTable.Routes.Count);
    }

    [Theory]
    [InlineData("~/", "Home", "Index", "RentaRel.Framework.Mvc.Features.Home")]
    [InlineData("~/account/log-in", "LogIn", "LogIn", "RentaRel.Framework.Mvc.Features.Account.LogIn")]
    [InlineData("~/account/log-in/api-sso", "LogIn", "ApiSso", "RentaRel.Framework.Mvc.Features.Account.LogIn")]
    [InlineData("~/account/change-password", "ChangePassword", "ChangePassword", "RentaRel.Framework.Mvc.Features.Account.ChangePassword")]
    public void Routes_MapHyphenatedFeatureUrlsToControllers(string a_path, string a_controller, string a_action, string a_namespace)
    {
      var routeData = RouteTable.Routes.GetRouteData(new FakeContext(a_path));

      Assert.Equal(a_controller, routeData.Values["controller"]);
      Assert.Equal(a_action, routeData.Values["action"]);
      Assert.Equal(new[] { a_namespace }, (string[])routeData.DataTokens["Namespaces"]);
    }

    [Fact]
    public void Routes_RefuseAnUnknownAction()
    {
      // An unknown action segment yields no route data at all rather than matching some other
      // route.
      Assert.Null(RouteTable.Routes.GetRouteData(new FakeContext("~/account/log-in/no-such-action")));
    }

    [Fact]
    public void Routes_BuildUrlsFromControllerTypes()
    {
      var context = new HttpContextWrapper(TestWeb.NewRequest("http://localhost/"));
      var url = new UrlHelper(new RequestContext(context, new RouteData()), RouteTable.Routes);

      // GetRoute turns a controller type into the string Url.Action takes as its controller name.
      // Extra route values become the query string, and Home's Index maps to the root. A type that
      // is not a feature controller throws InvalidRootContrllerException.
      Assert.Equal("~~Account.ChangePassword", typeof(ChangePasswordController).GetRoute());
      Assert.Equal("/account/change-password", url.Action("ChangePassword", typeof(ChangePasswordController).GetRoute()));
      Assert.Equal("/account/change-password/api?x=1", url.Action("Api", typeof(ChangePasswordController).GetRoute(), new { x = 1 }));
      Assert.Equal("/", url.Action("Index", typeof(HomeController).GetRoute()));
      Assert.Throws<InvalidRootContrllerException>(() => typeof(StartupTests).GetRoute());
    }

    public class RedirectingController : Framework.Mvc.MvcController
    {
      public ActionResult To(string a_url) => Redirect(a_url);
    }

    [Fact]
    public void Redirect_FollowsAWhiteListedUrlOnlyFromItsStart()
    {
      // White-list entries are regular expressions, hence the escaped dot.
      TestWeb.Security().RedirectWhiteList = new[] { "https://good\\.example/" };
      var controller = TestWeb.Attach(new RedirectingController(), TestWeb.NewRequest("http://localhost/"), RouteTable.Routes);

      Assert.Equal("https://good.example/orders", ((RedirectResult)controller.To("https://good.example/orders")).Url);
      // This URL contains the white-listed one only in its query, so a match must start at the
      // beginning of the URL for the redirect to be allowed.
      Assert.IsNotType<RedirectResult>(controller.To("https://evil.example/?next=https://good.example/"));
    }

    [Theory]
    [InlineData("ChangePassword", "change-password")]
    [InlineData("LogIn", "log-in")]
    [InlineData("HTMLPage", "htmlpage")]
    [InlineData("index", "index")]
    public void RouteFormatter_HyphenatesPascalCase(string a_segment, string a_expected)
    {
      Assert.Equal(a_expected, RouteConfigBase<RentaRel.Tests.TestRouteConfig>.RouteMapSettings.RouteFormatterFunc(new RouteFormatterArgs(a_segment, RouteSegmentType.Action, null)));
    }

    [Fact]
    public void ViewEngines_LookInFeatureFoldersPrecompiledFirst()
    {
      // Every engine is wrapped in CodeRoutingViewEngine, so Inner is unwrapped to read its
      // location formats.
      var engines = ViewEngines.Engines.Cast<CodeRoutingViewEngine>().Select(a_engine => (VirtualPathProviderViewEngine)a_engine.Inner).ToList();

      Assert.IsType<CustomViewEnginePrecompiled>(engines[0]);
      Assert.IsType<CustomViewEngine>(engines[1]);
      // In these formats {1} is the controller name and {0} the view name, so views are looked up
      // in the feature's Views folder first, then in the feature folder itself.
      Assert.All(engines, a_engine => Assert.Equal(new[] { "~/Features/{1}/Views/{0}.cshtml", "~/Features/{1}/{0}.cshtml" }, a_engine.ViewLocationFormats));
    }

    [Fact]
    public void Filters_AuthorizeEverythingAndCountBusinessOperationsWhenEnabled()
    {
      var filters = new GlobalFilterCollection();
      TestWeb.Security(a_businessLimits: true);

      new RentaRel.Tests.TestFilterConfig().RegisterFilters(filters);

      // With business limits enabled, the counter is registered after the error handler and the
      // authorize filter, in exactly this order.
      Assert.Equal(new[] { typeof(HandleErrorAttribute), typeof(AuthorizeAttribute), typeof(BusinessOperationCounter) },
        filters.Select(a_filter => a_filter.Instance.GetType()));
    }
  }
}
