using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Web.Navigation.Utils;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  [Collection("ObjectBuilder")]
  public class NavigationServicesTests {
    [Fact]
    public void WebElementRegistersTheNavigationServicesAndLinksCarryThePopupKind() {
      TestWeb.Security();
      var response = new StringWriter();
      var context = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "Pages/Documents.aspx", "", response));
      SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
        new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
      HttpContext.Current = context;
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(AddressBuilder), typeof(FormParameters), typeof(WebNavigator<>)));
      try {
        // As VbpHttpApplication starts: the services stage of the Web element.
        ApplicationServicesManager.Configure("Web");
        var workflow = new StartNewWorkflowNavigationData { WorkflowId = new VersionId(Guid.NewGuid()) };

        Assert.EndsWith("&PK=" + (int)PopupKind.Iframe, NavigationManager.GenerateElementLink(workflow, PopupKind.Iframe));
        Assert.DoesNotContain("PK=", NavigationManager.GenerateElementLink(workflow));
        Assert.Same(ObjectBuilder.GetInstance<IFormParameters>(), ObjectBuilder.GetInstance<IFormParameters>());

        ObjectBuilder.GetInstance<IRedirector<StartNewWorkflowNavigationData>>().Redirect(workflow, context, false);
        Assert.Equal("/Pages/StartNewWorkflow.aspx?WorkflowId=" + workflow.WorkflowId.Id, context.Response.RedirectLocation);
      }
      finally {
        ApplicationConfigurator.CleanUp();
        HttpContext.Current = null;
      }
    }
  }
}
