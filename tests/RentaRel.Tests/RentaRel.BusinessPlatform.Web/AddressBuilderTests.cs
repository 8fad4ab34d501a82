/*
 * Checks that the web address builder turns each kind of navigation data into a link and parses it
 * back. Each link is opened as a new request in a site rooted at "/". The request shares one
 * session, and its page is made the current handler. A proxy stands in for the workflow services,
 * so the parse of a workflow link can fill in its state. Some kinds only build fixed paths, and
 * one kind has no parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Web.Navigation.Utils;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  public class AddressBuilderTests {
    /// <summary>The workflow services, knowing one instance waiting at "Accept".</summary>
    private class Workflows : RealProxy {
      public Workflows() : base(typeof(IWorkflowInstanceInformation)) { }

      public override IMessage Invoke(IMessage a_message) {
        var call = (IMethodCallMessage)a_message;
        Assert.Equal("GetWorkflowState", call.MethodName);
        return new ReturnMessage(new StateRepresentation((Guid)call.Args[0], "Accept", ExecutionStatus.Idle, "w1", new VariablesCollection()), null, 0, null, call);
      }
    }

    /// <summary>
    /// One session is shared by every page At creates, so a link built on one request parses on the
    /// next.
    /// </summary>
    private static readonly HttpSessionStateContainer Session = new HttpSessionStateContainer("s", new SessionStateItemCollection(),
      new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

    /// <summary>The page requested at the link (in the site at the root, in one session), whose query string the parse reads.</summary>
    internal static AddressBuilder At(string a_link) {
      // Splits the link into path and query. A link without '?' gets an empty query, and only the
      // text after the first '?' is used.
      var parts = a_link.Split('?');
      // The site is rooted at "/" and served from the test's base directory; the path is passed
      // without its leading slash.
      var context = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, parts[0].TrimStart('/'), parts.Length > 1 ? parts[1] : "", new StringWriter()));
      SessionStateUtility.AddHttpSessionStateToContext(context, Session);
      HttpContext.Current = context;
      // As the host does on running the page: the page gets the request and becomes the current handler.
      var page = (Page)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Page));
      // The Page constructor is skipped, so the private fields its request handling reads are set
      // by reflection before PushHandler makes it the current handler.
      typeof(Page).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context);
      typeof(Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context.Request);
      typeof(HttpContext).GetMethod("PushHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(context, new object[] { page });
      // Created last, once the context it reads is in place.
      return new AddressBuilder();
    }

    [Fact]
    public void EachKindOfNavigationDataIsBuiltAndParsedBack() {
      // With encryption asked of TestWeb.Security, the form link must not show its parameter
      // names, yet it must still parse back.
      TestWeb.Security(a_encrypt: true);
      ObjectBuilder.RegisterInstance<IFormParameters>(new FormParameters());
      ObjectBuilder.RegisterInstance((IWorkflowInstanceInformation)new Workflows().GetTransparentProxy());
      var builder = At("/Pages/Welcome.aspx");
      var id = new VersionId(Guid.NewGuid());
      var parameters = new InputParameters(new Dictionary<string, object> { { "p", 5 } });

      var form = builder.GenerateLink(new FormNavigationData { FormId = id, ElementId = 7, FormMode = DisplayMode.ReadOnly, PrecedentElementId = 3, Parameters = parameters });
      Assert.DoesNotContain("FormId", form);
      Assert.True(At(form).TryParseFromQueryString(out FormNavigationData f));
      // All five form fields survive, including the input parameter p = 5.
      Assert.Equal((id.Id, 7, DisplayMode.ReadOnly, 3, 5), (f.FormId.Id, (int)f.ElementId, f.FormMode, f.PrecedentElementId.Value, (int)f.Parameters["p"]));

      Assert.True(At(builder.GenerateLink(new ListNavigationData { ListId = id, ParentId = 4, ShowActionPanel = false })).TryParseFromQueryString(out ListNavigationData l));
      Assert.Equal((id.Id, 4, false), (l.ListId.Id, (int)l.ParentId, l.ShowActionPanel));
      Assert.True(At(builder.GenerateLink(new ChangeRelationNavigationData { ListId = id, RelationElementKey = id.Id, AllowMultipleSelection = true })).TryParseFromQueryString(out ChangeRelationNavigationData r));
      Assert.Equal((id.Id, id.Id, true), (r.ListId.Id, r.RelationElementKey, r.AllowMultipleSelection));
      // Mode is not carried in the link: Preview comes back as Normal.
      At(builder.GenerateLink(new ListWithPreviewHandlerNavigationData { FormId = id, Mode = DisplayMode.Preview, Async = true })).TryParseFromQueryString(out ListWithPreviewHandlerNavigationData p);
      Assert.Equal((id.Id, DisplayMode.Normal, true), (p.FormId.Id, p.Mode, p.Async));
      // A redirect target that has its own query string survives the round trip.
      At(builder.GenerateLink(new LoginNavigationData { RedirectTo = "/Pages/Documents.aspx?ListId=1", ChangePasswordNeeded = true })).TryParseFromQueryString(out LoginNavigationData login);
      Assert.Equal(("/Pages/Documents.aspx?ListId=1", true), (login.RedirectTo, login.ChangePasswordNeeded));
      // The '/' and '=' in the Hmac survive encoding.
      At(builder.GenerateLink(new LoginHandlerNavigationData { RedirectTo = "/a", Hmac = "a1/b=" })).TryParseFromQueryString(out LoginHandlerNavigationData loginHandler);
      Assert.Equal(("/a", "a1/b="), (loginHandler.RedirectTo, loginHandler.Hmac));
      At(builder.GenerateLink(new LogoutNavigationData { Mode = LogoutMode.Normal })).TryParseFromQueryString(out LogoutNavigationData logout);
      At(builder.GenerateLink(new LogoutHandlerNavigationData { Mode = LogoutMode.Normal })).TryParseFromQueryString(out LogoutHandlerNavigationData logoutHandler);
      Assert.Equal((LogoutMode.Normal, LogoutMode.Normal), (logout.Mode, logoutHandler.Mode));
      Assert.True(At(builder.GenerateLink(new ReportNavigationData { ReportPath = "/Sales/Year" })).TryParseFromQueryString(out ReportNavigationData report));
      Assert.Equal("/Sales/Year", report.ReportPath);
      Assert.True(At(builder.GenerateLink(new StartNewWorkflowNavigationData { WorkflowId = id })).TryParseFromQueryString(out StartNewWorkflowNavigationData wf));
      Assert.True(At(builder.GenerateLink(new StartMicroWorkflowNavigationData { MicroWorkflowId = id })).TryParseFromQueryString(out StartMicroWorkflowNavigationData micro));
      Assert.Equal((id.Id, id.Id), (wf.WorkflowId.Id, micro.MicroWorkflowId.Id));
      Assert.True(At(builder.GenerateLink(new WorkflowNavigationData { InstanceId = id.Id })).TryParseFromQueryString(out WorkflowNavigationData instance));
      // The parse fills WorkflowState from the proxy, giving "Accept" and "w1".
      Assert.Equal((id.Id, "Accept", "w1"), (instance.InstanceId, instance.WorkflowState.CurrentOperation, instance.WorkflowState.CurrentWorkerStamp));
      Assert.True(At(builder.GenerateLink(new MaintananceInfoNavigationData())).TryParseFromQueryString(out MaintananceInfoNavigationData _));
      // A welcome link does not parse as maintenance info, so the parse checks which page it is
      // on.
      Assert.False(At(builder.GenerateLink(new WelcomeNavigationData())).TryParseFromQueryString(out MaintananceInfoNavigationData _));
      // These pages take no data, and their links are bare paths.
      Assert.Equal(("/Pages/ErrorPage.aspx", "/Pages/RightUnavailable.aspx", "/Pages/Welcome.aspx"),
        (builder.GenerateLink(new ErrorPageNavigationData()), builder.GenerateLink(new RightUnavailableNavigationData()), builder.GenerateLink(new WelcomeNavigationData())));
      // A help link is the base address, the topic id and ".htm", so "/help/" and "t1" give
      // "/help/t1.htm".
      Assert.Equal("/help/t1.htm", builder.GenerateLink(new HelpNavigationData { BaseAddress = "/help/", TopicId = "t1" }));
      // Redirection data has no parse, and asking for one throws.
      Assert.Throws<NotSupportedException>(() => builder.TryParseFromQueryString(out RedirectionNavigationData _));
    }
  }
}
