/*
 * Exercises the web element's navigation services in two ways: the designer's listing of MVC
 * controller actions, and what happens once a fake request with a session is made current and the
 * Web services are configured. In the second case the tests check the links, the session flag, the
 * service registrations and the redirect. StartWeb builds that request and registration set.
 * Because both the configurator and HttpContext.Current are process-wide, every test that calls
 * StartWeb cleans them up in finally.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.BusinessPlatform.Web.Navigation;
using RentaRel.BusinessPlatform.Web.Navigation.Utils;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  /// <summary>
  /// Model parameter of NavigationTestController.Index; of its properties only Age shows up in the
  /// reported parameters.
  /// </summary>
  public class NavigationTestModel {
    public int Age { get; set; }
    public string Name { get; set; }
  }

  public class NavigationTestController : System.Web.Mvc.Controller {
    /// <summary>
    /// Of the controller's two methods, only this one is expected back from GetActions.
    /// </summary>
    public System.Web.Mvc.ActionResult Index(int? id, NavigationTestModel model) => null;
    public System.Web.Mvc.ViewResult Other() => null;
  }

  /// <summary>
  /// Tests in the ObjectBuilder collection share the static service registry, and xUnit runs the
  /// tests of one collection one after another.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class NavigationServicesTests {
    [Fact]
    public void DesignerGetsTheActionsOfAControllerWithTheirParameters() {
      var actions = new MvcControllersService().GetActions(typeof(NavigationTestController).AssemblyQualifiedName);

      var index = Assert.Single(actions);
      Assert.Equal("Index", index.Name);
      // The nullable id is reported as Int32, and the model appears through its Age property
      // rather than as a parameter of its own.
      Assert.Equal(new[] { "id:Int32", "Age:Int32" }, index.ParameterInfos.Select(a_p => a_p.Name + ":" + a_p.Type));
      // An unknown controller type name yields an empty list, not an exception.
      Assert.Empty(new MvcControllersService().GetActions("No.Such.Controller, Nowhere"));
    }

    /// <summary>A request of the site at the given path, in a session, with the Web element's services registered as VbpHttpApplication starts them.</summary>
    private static HttpContext StartWeb(string a_applicationPath) {
      TestWeb.Security();
      // The worker request maps the given virtual application path onto the test's base directory
      // and targets Pages/Documents.aspx.
      var context = new HttpContext(new SimpleWorkerRequest(a_applicationPath, AppDomain.CurrentDomain.BaseDirectory, "Pages/Documents.aspx", "", new StringWriter()));
      // An in-process session with a 20-minute timeout is attached, so the navigation service's
      // write of DESIGN_MODE has a session to go to.
      SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
        new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
      HttpContext.Current = context;
      // Only these four types are offered to the composition, so only their exports get registered
      // for the Web element.
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(AddressBuilder), typeof(FormParameters), typeof(WebNavigator<>), typeof(ActionManagerHelper)));
      ApplicationServicesManager.Configure("Web");
      return context;
    }

    [Theory]
    [InlineData("/")]
    [InlineData("/vbp")]
    public void DesignerGetsTheApplicationRelativeLinkOfAnElement(string a_applicationPath) {
      StartWeb(a_applicationPath);
      try {
        var id = Guid.NewGuid();
        // The link stays application-relative with "~/" for both "/" and "/vbp"; the application
        // path never appears in it.
        Assert.Equal("~/Pages/StartNewWorkflow.aspx?WorkflowId=" + id,
          new NavigationServiceClient().SetNavigationParams(new StartNewWorkflowNavigationData { WorkflowId = new VersionId(id) }, "designer", "ws"));
        // Passing "designer" puts the session into design mode.
        Assert.Equal(true, HttpContext.Current.Session["DESIGN_MODE"]);
      }
      finally {
        // Clean-up runs even when an assertion fails, so the next test in the collection does not
        // see these registrations or this request.
        ApplicationConfigurator.CleanUp();
        HttpContext.Current = null;
      }
    }

    [Fact]
    public void WebElementRegistersTheNavigationServicesAndLinksCarryThePopupKind() {
      var context = StartWeb("/");
      try {
        var workflow = new StartNewWorkflowNavigationData { WorkflowId = new VersionId(Guid.NewGuid()) };

        // The popup kind is appended as its integer value in a PK parameter; without a popup kind,
        // no PK is added.
        Assert.EndsWith("&PK=" + (int)PopupKind.Iframe, NavigationManager.GenerateElementLink(workflow, PopupKind.Iframe));
        Assert.DoesNotContain("PK=", NavigationManager.GenerateElementLink(workflow));
        // Two resolutions return the same object, so the form parameters are registered as one
        // shared instance.
        Assert.Same(ObjectBuilder.GetInstance<IFormParameters>(), ObjectBuilder.GetInstance<IFormParameters>());
        Assert.IsType<ActionManagerHelper>(ObjectBuilder.GetInstance<IActionManagerHelper>());

        ObjectBuilder.GetInstance<IRedirector<StartNewWorkflowNavigationData>>().Redirect(workflow, context, false);
        // The redirect sends the rooted form of the same address, starting with "/" instead of
        // "~/".
        Assert.Equal("/Pages/StartNewWorkflow.aspx?WorkflowId=" + workflow.WorkflowId.Id, context.Response.RedirectLocation);
      }
      finally {
        ApplicationConfigurator.CleanUp();
        HttpContext.Current = null;
      }
    }
  }
}
