/*
 * Tests of the web application pieces: the application class, the request logger, localization,
 * operation messages, menus and the history log. Scenarios that need a site's appSettings run
 * through IsolatedConfig in the hosted domain and return one string for the test to assert on. The
 * other tests call the code directly, on a context from TestWeb.NewRequest, which also becomes
 * HttpContext.Current. Static state is shared across tests: the Started counter, the NLog
 * configuration, the current security section and HttpContext.Current.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Microsoft.Owin.Security.Cookies;
using NLog;
using NLog.Targets;
using RentaRel.Framework.Mvc;
using RentaRel.Framework.Mvc.Common.OperationResults;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Data.Entities.HistoryLog.Domain;
using RentaRel.Framework.Mvc.Features.HistoryLog;
using RentaRel.Framework.Mvc.Features.HistoryLog.ViewModels;
using RentaRel.Framework.Mvc.Features.Layout.ViewModels;
using RentaRel.Framework.Mvc.Helpers.OperationsSummary;
using RentaRel.Framework.Mvc.Localization;
using RentaRel.Framework.Mvc.Modules;
using Xunit;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  /// <summary>
  /// The project's application class, found by the framework in the Global.asax assembly.
  /// </summary>
  public class TestProjectApplication : ProjectSpecifiedHttpApplication
  {
    /// <summary>
    /// Static, so it counts starts within one application domain; the application scenario reads it
    /// in the hosted domain and expects 1.
    /// </summary>
    public static int Started;

    public override void Application_Start(object sender, EventArgs e) => Started++;

    /// <summary>
    /// Fails on purpose, so the error test can check that this exception's message is logged at
    /// Fatal level.
    /// </summary>
    public override void Application_Error(object sender, EventArgs e) => throw new InvalidOperationException("project handler failed");
  }

  public class TestMvcApplication : MvcApplicationBase
  {
  }

  /// <summary>
  /// xUnit does not run tests in parallel within one collection, which keeps the shared static
  /// state above from being changed mid-test.
  /// </summary>
  [Collection("RentaRel.Framework.Mvc web")]
  public class SiteTests
  {
    /// <summary>
    /// Marked with IRequiresSessionState and given a body that does nothing, so that a request
    /// carrying it counts as a session page.
    /// </summary>
    public sealed class SessionHandler : IHttpHandler, IRequiresSessionState
    {
      public bool IsReusable => false;
      public void ProcessRequest(HttpContext a_context) { }
    }

    /// <summary>
    /// A request through the site's application class: start, then the response headers of a
    /// session page with an authentication cookie and another cookie.
    /// </summary>
    public sealed class ApplicationScenario : IScenario
    {
      public string Run()
      {
        var security = TestWeb.Security();
        // Only "auth" is listed, yet the test expects MyAuthCookie to be HttpOnly and Secure and
        // theme to be neither.
        security.SecureCookies = new[] { "auth" };
        security.CookieSecureOption = CookieSecureOption.Always;
        TestWeb.SetGlobalAsaxType(typeof(TestGlobalAsax));
        var application = new TestMvcApplication();
        var context = TestWeb.NewRequest("http://localhost/orders");
        context.Handler = new SessionHandler();
        context.Response.Cookies.Add(new HttpCookie("MyAuthCookie", "x"));
        context.Response.Cookies.Add(new HttpCookie("theme", "dark"));
        // HttpApplication has no public setter for its context, so the private field is set by
        // reflection; the application's request and response are then this request's.
        typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(application, context);

        // Start must come first: the header step runs on a started application.
        application.Application_Start(application, EventArgs.Empty);
        application.Application_PreSendRequestHeaders();

        var auth = context.Response.Cookies["MyAuthCookie"];
        var theme = context.Response.Cookies["theme"];
        // The test checks this line with StartsWith, because the Content-Security-Policy value
        // goes on past the part it checks.
        return $"started={TestProjectApplication.Started} auth={auth.HttpOnly}/{auth.Secure} theme={theme.HttpOnly}/{theme.Secure} csp={context.Response.Headers["Content-Security-Policy"]}";
      }
    }

    /// <summary>
    /// An error on a site at the default error level, whose project error handler fails too.
    /// </summary>
    public sealed class ErrorScenario : IScenario
    {
      public string Run()
      {
        // Only the level and the exception message are written, and only for Fatal, so the result
        // holds just the error entry.
        var target = new MemoryTarget { Layout = "${level}|${exception:format=message}" };
        LogManager.Setup().LoadConfiguration(a_builder => a_builder.ForLogger(NLog.LogLevel.Fatal).WriteTo(target));
        // Called for its side effect of setting the current security section; the returned section
        // is not used.
        TestWeb.Security();
        TestWeb.SetGlobalAsaxType(typeof(TestGlobalAsax));
        var application = new TestMvcApplication();
        typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(application, TestWeb.NewRequest("http://localhost/orders"));

        // The test host has no handler for the 500 page, so the transfer throws here.
        Record.Exception(() => application.Application_Error(application, EventArgs.Empty));

        return string.Join("\n", target.Logs);
      }
    }

    [Fact]
    public void Application_LogsTheErrorBeforeServingThe500Page()
    {
      // Exactly one Fatal line is expected, carrying the project handler's message rather than the
      // error that started handling.
      Assert.Equal("Fatal|project handler failed", IsolatedConfig.Run<ErrorScenario>());
    }

    [Fact]
    public void Application_HardensSessionCookiesAndRunsTheProjectApplication()
    {
      var result = IsolatedConfig.Run<ApplicationScenario>();

      Assert.StartsWith("started=1 auth=True/True theme=False/False csp=default-src 'self'; frame-ancestors 'self';", result);
    }

    [Theory]
    [InlineData("http://my_host/orders", true)]
    [InlineData("http://my-host/orders", false)]
    public void Application_RefusesHostNamesWithAnUnderscore(string a_url, bool a_refused)
    {
      var context = TestWeb.NewRequest(a_url);

      var exception = Record.Exception(() => new TestProjectApplication().HostNameValidate(context.Request));

      // A host name with an underscore must throw; "my-host" must not.
      Assert.Equal(a_refused, exception != null);
    }

    /// <summary>
    /// One request through the slow-request module, with the log written to memory.
    /// </summary>
    public sealed class SlowRequestScenario : IScenario
    {
      public string Run()
      {
        var target = new MemoryTarget { Layout = "${level}|${message}" };
        LogManager.Setup().LoadConfiguration(a_builder => a_builder.ForLogger().WriteTo(target));
        var context = TestWeb.NewRequest("http://localhost/slow");
        var module = new RequestLoggerHttpModule();

        // The sleep of 20 ms is longer than the limit of 0 ms in the hosted Web.config, so the end
        // of the request must log a warning.
        module.OnBeginRequest(context.ApplicationInstance, EventArgs.Empty);
        Thread.Sleep(20);
        module.OnEndRequest(context.ApplicationInstance, EventArgs.Empty);

        // Each log line ends with a newline, followed by the length of the request log buffer,
        // which the test expects to be 0.
        return string.Concat(target.Logs.Select(a_line => a_line + "\n")) + "buffer=" + Framework.Mvc.Helpers.LoggerHelper.RequestLogs.Length;
      }
    }

    [Fact]
    public void RequestLogger_WarnsAboutARequestOverTheConfiguredLimit()
    {
      var result = IsolatedConfig.Run<SlowRequestScenario>();

      Assert.StartsWith("Warn|Request time exceeded 0 ms. URL: http://localhost/slow", result);
      Assert.EndsWith("buffer=0", result);
    }

    [Fact]
    public void RequestLogger_LetsARequestUnderTheDefaultLimitPass()
    {
      // Run in the test's own domain, without the hosted Web.config limit, the same request must
      // log nothing.
      Assert.Equal("buffer=0", new SlowRequestScenario().Run());
    }

    [Theory]
    [InlineData("en-US", 1)]
    [InlineData("pl-PL", 0)]
    [InlineData("de-DE", 0)]
    public void Localization_PicksTheLanguageOfTheCookieWhenSupported(string a_cookie, int a_index)
    {
      // Registers the test languages before the cookie is read. en-US maps to index 1 and pl-PL to
      // 0, and de-DE, which is not supported, falls back to 0, the default pl-PL.
      Registration<RentaRel.Tests.TestLanguagesConfig>.Configure();
      var context = TestWeb.NewRequest("http://localhost/");
      context.Request.Cookies.Add(new HttpCookie("rentarel.arch.web.user_language", a_cookie));

      Assert.Equal(a_index, new HttpRequestWrapper(context.Request).GetCurrentLanguageIndex());
      Assert.Equal("pl-PL", LocalizationHelper.DefaultLanguage.Culture);
    }

    [Fact]
    public void OperationMessages_AreHandedOutOnceWithTheWorstStatus()
    {
      // Called only to set HttpContext.Current before the messages are added.
      TestWeb.NewRequest("http://localhost/");
      ContextOperationMessages.AddInfo("saved");
      ContextOperationMessages.AddError("not sent");
      ContextOperationMessages.AddWarning("late");

      var summary = ContextOperationMessages.GetCurrentAndClear();

      // Error wins although it was added second; messages keep their order of adding, and taking
      // them empties the store.
      Assert.Equal(OperationStatus.Error, summary.Status);
      Assert.Equal("saved|not sent|late", summary.JoinMessages("|"));
      Assert.False(ContextOperationMessages.HasMessages);
    }

    [Fact]
    public void Menu_FilteredCopyDropsWholeBranches()
    {
      var menu = new MenuItemViewModel("Root").Items(
        new MenuItemViewModel("Orders").Items(new MenuItemViewModel("Hidden")),
        new MenuItemViewModel("Hidden").Items(new MenuItemViewModel("Child")));

      // The copy leaves out each item the filter rejects, together with its children: the
      // top-level Hidden branch goes, and so does Hidden under Orders. The source menu keeps both
      // of its items.
      var copy = new MenuItemViewModel(menu, a_item => a_item.Text != "Hidden");

      Assert.Equal(new[] { "Orders" }, copy.Items<MenuItemViewModel>().Select(a_item => a_item.Text));
      Assert.Empty(copy.Items<MenuItemViewModel>().Single().Items<MenuItemViewModel>());
      Assert.Equal(2, menu.Items<MenuItemViewModel>().Count());
    }

    [Fact]
    public void HistoryLog_ReportsAMissingDataContext()
    {
      // With no data context available, the action must wrap the failure in an Exception with this
      // message and keep the cause as InnerException.
      var controller = TestWeb.Attach(new HistoryLogController(), TestWeb.NewRequest("http://localhost/history-log"));

      var exception = Assert.Throws<Exception>(() => controller.HistoryLog("42", "Order"));

      Assert.Equal("An error occurred while accessing the data context.", exception.Message);
      Assert.NotNull(exception.InnerException);
    }

    [Theory]
    [InlineData("New", "Nowy")]
    [InlineData("Modify", "Modyfikacja")]
    [InlineData("Delete", "Usunięcie")]
    [InlineData("Renamed", null)]
    public void HistoryLog_NamesTheKindOfChange(string a_changeType, string a_expected)
    {
      var model = new HistoryLogObjectInfoViewModel(new HistoryLogObjectInfo { Id = 1, ChangeType = a_changeType, ObjectId = "42", ObjectType = "Order" },
        DateTime.Today, "alice", 7);

      // A null expectation stands for a change type with no name, where reading Modification must
      // throw.
      if (a_expected == null)
        Assert.Throws<Exception>(() => model.Modification);
      else
        Assert.Equal(a_expected, model.Modification);
    }
  }
}
