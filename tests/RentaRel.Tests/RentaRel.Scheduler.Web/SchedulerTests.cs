/*
 * Tests the scheduler site's controller actions against a fake scheduler service. Each test sets
 * what the fake will answer and builds a request, signed in with chosen roles or anonymous,
 * through TestWeb. It then runs one action and checks the status code, the body the fake received,
 * and the cookies and headers written to the response. The fake is one shared instance, so the
 * xUnit collection keeps these tests from running in parallel with the other tests that use it.
 */
using System;
using System.Security.Claims;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using RentaRel.Scheduler.Web.Diagnostics.Security;
using RentaRel.Scheduler.Web.Features.Scheduler;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.Tests.RentaRelScheduler;
using Xunit;

namespace RentaRel.Tests.SchedulerWeb
{
  [Collection("Scheduler service")]
  public class SchedulerTests
  {
    /// <summary>
    /// Shared by every test, so LastBody, Status and Answer keep whatever the previous test left;
    /// each test sets the part it asserts on before acting.
    /// </summary>
    private readonly FakeSchedulerService m_service = FakeSchedulerService.Instance;

    /// <summary>
    /// Giving ClaimsIdentity an authentication type makes the principal authenticated. It holds one
    /// Name claim and one Role claim per role, so with no roles it holds only the name.
    /// </summary>
    private static ClaimsPrincipal SignedIn(string a_name, params string[] a_roles)
    {
      var identity = new ClaimsIdentity("ApplicationCookie");
      identity.AddClaim(new Claim(ClaimTypes.Name, a_name));
      foreach (var role in a_roles)
        identity.AddClaim(new Claim(ClaimTypes.Role, role));
      return new ClaimsPrincipal(identity);
    }

    private static SchedulerController Controller(HttpContext a_context)
    {
      // After an await the request's code finds its HttpContext again, as ASP.NET's synchronization context gives it
      // (Mono keeps HttpContext.Current in the call context under "c"; logical data flows into continuations).
      CallContext.LogicalSetData("c", a_context);
      return TestWeb.Attach(new SchedulerController(), a_context);
    }

    [Fact]
    public async Task ObtainToken_SetsTheTokenCookieAndItsDataHeader()
    {
      // The test expects this exact JSON to come back unchanged in the sch-token-data response
      // header.
      m_service.AnswerToken("{\"userName\":\"anna\",\"permissions\":[\"Read\",\"Write\"]}");
      var context = TestWeb.NewRequest("http://localhost/obtain-token", SignedIn("anna", "SchedulerAdmins"));

      var result = (HttpStatusCodeResult)await Controller(context).ObtainToken();

      Assert.Equal(200, result.StatusCode);
      // The body sent to the service carries the secret key and the token data; the admins role
      // maps to permissions 0 and 1.
      Assert.Equal("{\"SecretKey\":\"test-secret-key\",\"TokenData\":{\"UserName\":\"anna\",\"Permissions\":[0,1]}}", m_service.LastBody);
      var cookie = context.Response.Cookies["scheduler.token"];
      Assert.True(cookie.HttpOnly);
      // The cookie holds the fake's answer with its surrounding double quotes trimmed.
      Assert.Equal(m_service.Answer.Trim('"'), cookie.Value);
      Assert.Equal("{\"userName\":\"anna\",\"permissions\":[\"Read\",\"Write\"]}", context.Response.Headers["sch-token-data"]);
    }

    /// <summary>
    /// A role padded with spaces still yields both permissions, the viewers role yields only the
    /// first, and an unrelated role yields none.
    /// </summary>
    [Theory]
    [InlineData(" operators ", "[0,1]")]
    [InlineData("SchedulerViewers", "[0]")]
    [InlineData("Accountants", "[]")]
    public async Task ObtainToken_MapsTheUsersRolesToPermissions(string a_role, string a_permissions)
    {
      m_service.AnswerToken("{}");
      var context = TestWeb.NewRequest("http://localhost/obtain-token", SignedIn("anna", a_role));

      await Controller(context).ObtainToken();

      // Only the tail of the body is checked, because the fake's answer plays no part here.
      Assert.EndsWith("\"Permissions\":" + a_permissions + "}}", m_service.LastBody);
    }

    [Fact]
    public async Task ObtainToken_RefusesAnAnonymousUserWithoutCallingTheService()
    {
      // Cleared first, so a null afterwards proves the action never reached the service.
      m_service.LastBody = null;
      var context = TestWeb.NewRequest("http://localhost/obtain-token");

      var result = (HttpStatusCodeResult)await Controller(context).ObtainToken();

      Assert.Equal(401, result.StatusCode);
      Assert.Null(m_service.LastBody);
    }

    [Fact]
    public async Task ObtainToken_AServiceRefusalIsAServerErrorWithoutCookie()
    {
      // Makes the fake refuse, so the action has no token to store.
      m_service.Status = 500;
      var context = TestWeb.NewRequest("http://localhost/obtain-token", SignedIn("anna", "SchedulerAdmins"));

      var result = (HttpStatusCodeResult)await Controller(context).ObtainToken();

      Assert.Equal(500, result.StatusCode);
      Assert.DoesNotContain("scheduler.token", context.Response.Cookies.AllKeys);
    }

    [Fact]
    public void UserInfo_GivesTheSignedInUserOrNull()
    {
      var anonymous = Controller(TestWeb.NewRequest("http://localhost/user-info"));
      // For an anonymous request the action writes the JSON literal null, not an empty object.
      Assert.Equal("null", TestWeb.Execute(anonymous.UserInfo(), anonymous));

      var signedIn = Controller(TestWeb.NewRequest("http://localhost/user-info", SignedIn("anna", "SchedulerViewers")));
      var json = TestWeb.Execute(signedIn.UserInfo(), signedIn);

      Assert.Contains("\"displayName\":\"anna\"", json);
      Assert.Contains("\"roles\":[\"SchedulerViewers\"]", json);
      Assert.Contains("\"changePasswordIsSupported\":false", json);
    }

    [Fact]
    public void LogOut_SignsOutAndExpiresTheTokenCookie()
    {
      TestWeb.Security();
      var context = TestWeb.NewRequest("http://localhost/log-out", SignedIn("anna", "SchedulerAdmins"));
      context.Request.Cookies.Add(new HttpCookie("ASP.NET_SessionId", "abcdefghijklmnopqrstuvwx"));

      TestWeb.Attach(new LogOutController(), context).LogOut();

      // A past expiry makes the browser drop the token cookie.
      Assert.True(context.Response.Cookies["scheduler.token"].Expires < DateTime.UtcNow);
      // Signing out shows up as a revoke of the ApplicationCookie authentication type in the OWIN
      // context.
      Assert.Contains("ApplicationCookie", context.GetOwinContext().Authentication.AuthenticationResponseRevoke.AuthenticationTypes);
    }

    [Fact]
    public void Diagnostics_TheSitesControllersPassTheStartUpSecuritySelfTest()
    {
      // Each check returns false together with a text naming the offending actions, and that text
      // becomes the assertion message.
      Assert.True(ControlerActionsDiagnostics.AllControllerActionsHaveRequestMethodAttribute(out var methods), methods);
      Assert.True(ControlerActionsDiagnostics.AllControllerActionsHaveRightsAttribute(out var rights), rights);
      Assert.True(ControlerActionsDiagnostics.AllControllerActionsHaveValidateAntiForgeryTokenAttribute(out var tokens), tokens);
    }
  }
}
