/*
 * Exercises the log-in and change-password controllers, plus the session registry and
 * authentication log helpers, against the in-memory identity store. xUnit builds a new instance
 * for every test, so the constructor's configuration, user and role are set up again each time.
 * NewRequest gives each request an OWIN context holding user, sign-in and role managers over that
 * one store. LogIn drives the log-in controller's Api action and returns the rendered result.
 * Assertions compare JSON text, so property names, casing and order in the results are part of
 * what is checked.
 */
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Caching;
using RentaRel.Framework.Caching.WebCache;
using RentaRel.Framework.Mvc.Common.Log;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.Features.Account.ChangePassword;
using RentaRel.Framework.Mvc.Features.Account.ChangePassword.ViewModels;
using RentaRel.Framework.Mvc.Features.Account.LogIn;
using RentaRel.Framework.Mvc.Features.Account.LogIn.ViewModels;
using RentaRel.Framework.Mvc.Helpers;
using Xunit;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  [Collection("RentaRel.Framework.Mvc web")]
  public class AccountTests
  {
    private const string Password = "Correct-horse-7";
    /// <summary>
    /// Both the user manager and every request's role manager use this one store. Lockout counts
    /// and password changes made through a controller are therefore visible to the checks that
    /// follow in the same test.
    /// </summary>
    private readonly TestIdentityStore m_store = new TestIdentityStore();
    private readonly BaseIdentityUserManager m_userManager;
    /// <summary>
    /// The store keys its records by this instance and hands it back from name lookups, so tests
    /// can set HasCommonPassword here and the controller sees the change.
    /// </summary>
    private readonly BaseIdentityUser m_alice = new BaseIdentityUser { Id = "1", UserName = "alice", ProviderName = "Local" };

    public AccountTests()
    {
      TestWeb.Security();
      ApplicationCache.SetCacheRepositoryProvider(WebCacheRepositoryProvider.ProvideRepositoryInstance);
      Registration<TestLanguagesConfig>.Configure();
      m_userManager = new BaseIdentityUserManager(m_store);
      // Wait blocks because a constructor cannot await. The manager hashes the password and stores
      // it through the store, which creates the user's record on whichever call reaches it first.
      m_userManager.CreateAsync(m_alice, Password).Wait();
      // AddRole indexes the store's records by this user, so it must follow the creation above or
      // the lookup throws KeyNotFoundException.
      m_store.AddRole("Operators", "Local", m_alice);
    }

    /// <summary>
    /// A request whose OWIN context holds the managers, as the site's start-up puts them there.
    /// </summary>
    private HttpContext NewRequest(ClaimsPrincipal a_user = null)
    {
      var context = TestWeb.NewRequest("http://localhost/account/log-in", a_user);
      var owin = context.GetOwinContext();
      // The generic argument is given explicitly so the entry is registered under
      // UserManager<BaseIdentityUser> rather than under the derived manager's type.
      owin.Set<UserManager<BaseIdentityUser>>(m_userManager);
      // The sign-in manager works through this request's authentication manager, so a successful
      // sign-in appears as this context's AuthenticationResponseGrant.
      owin.Set(new SignInManager<BaseIdentityUser, string>(m_userManager, owin.Authentication));
      owin.Set(new RoleManager<BaseIdentityRole>(m_store));
      return context;
    }

    private static async Task<string> LogIn(HttpContext a_context, string a_userName, string a_password)
    {
      var controller = TestWeb.Attach(new LogInController(), a_context);
      var result = await controller.Api(new LogInViewModel { UserName = a_userName, Password = a_password, Culture = "en-US" });
      // Returns the action result as rendered text, which the tests compare as JSON.
      return TestWeb.Execute(result, controller);
    }

    [Fact]
    public async Task Api_SignsInWithThePasswordAndRegistersTheSession()
    {
      var context = NewRequest();

      // The spaces around the name are part of the input. Success together with the grant name
      // below shows that they are ignored when the user is matched.
      var json = await LogIn(context, " alice ", Password);

      Assert.Equal("{\"status\":\"Success\",\"errorMessage\":null,\"hasCommonPassword\":false}", json);
      var grant = context.GetOwinContext().Authentication.AuthenticationResponseGrant;
      Assert.Equal("alice", grant.Identity.Name);
      Assert.Equal("Local", grant.Identity.FindFirst(BaseIdentityPrincipal.USER_PROVIDER_CLAIM_TYPE).Value);
      // The session must be registered under the value of the session cookie that the response
      // set.
      Assert.True(SessionHelper.IsRegisteredSessionExist(context.Response.Cookies[SessionHelperCookie].Value));
    }

    /// <summary>
    /// Read from the configuration section, so the test follows whatever cookie name is configured.
    /// </summary>
    private static string SessionHelperCookie => Framework.Mvc.ConfigurationSections.SecurityMvcWebConfigurationSection.Current.SessionCookieName;

    [Fact]
    public async Task Api_LocksTheAccountOutAfterTheConfiguredFailures()
    {
      string json = null;
      // Runs exactly FailedAccessAttempts wrong passwords. With a limit of 5, attempts 1 to 4 must
      // report a plain failure and attempt 5 already reports LockedOut.
      for (var attempt = 1; attempt <= BaseIdentityUserManager.FailedAccessAttempts; attempt++)
      {
        // Each attempt uses a fresh request, so the lockout state can only come from the shared
        // store.
        json = await LogIn(NewRequest(), "alice", "wrong");
        if (attempt < BaseIdentityUserManager.FailedAccessAttempts)
          Assert.Contains("\"status\":\"Failure\",\"errorMessage\":\"Invalid user name or password.\"", json);
      }

      Assert.Contains("\"status\":\"LockedOut\"", json);
      // Once locked, even the correct password is answered with LockedOut.
      Assert.Contains("\"status\":\"LockedOut\"", await LogIn(NewRequest(), "alice", Password));
    }

    [Fact]
    public async Task Api_AnUnknownUserIsLockedOutLikeAnAccount()
    {
      string json = null;
      for (var attempt = 1; attempt <= BaseIdentityUserManager.FailedAccessAttempts; attempt++)
        json = await LogIn(NewRequest(), "nobody-" + GetHashCode(), "wrong");

      // The full JSON must equal an account lockout, with the same message and the flag false.
      Assert.Equal("{\"status\":\"LockedOut\",\"errorMessage\":\"The account is locked.\",\"hasCommonPassword\":false}", json);
    }

    [Fact]
    public async Task Api_FlagsACommonPasswordEvenOnSuccess()
    {
      // Set on the stored instance, which the log-in reads back.
      m_alice.HasCommonPassword = true;

      var json = await LogIn(NewRequest(), "alice", Password);

      // A successful sign-in still carries a warning message alongside the Success status.
      Assert.Contains("\"status\":\"Success\",\"errorMessage\":\"Your password is a commonly used password.", json);
      Assert.Contains("\"hasCommonPassword\":true", json);
    }

    [Fact]
    public async Task Api_DoesNotFlagACommonPasswordOnAFailure()
    {
      m_alice.HasCommonPassword = true;

      var json = await LogIn(NewRequest(), "alice", "wrong");

      // Full equality shows that on a failure the flag stays false and the common-password message
      // is absent.
      Assert.Equal("{\"status\":\"Failure\",\"errorMessage\":\"Invalid user name or password.\",\"hasCommonPassword\":false}", json);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("   ")]
    public async Task Api_RefusesAMissingUserName(string a_userName)
    {
      // Both null and whitespace-only names give the required-field message, not the
      // invalid-credentials one.
      var json = await LogIn(NewRequest(), a_userName, Password);

      Assert.Equal("{\"status\":\"Failure\",\"errorMessage\":\"The user name field is required.\",\"hasCommonPassword\":false}", json);
    }

    [Fact]
    public async Task ApiSso_FailsWhileWindowsSignInIsOff()
    {
      var controller = TestWeb.Attach(new LogInController(), NewRequest());

      // Under the configuration from the constructor, the SSO action renders the bare JSON string
      // Fail.
      Assert.Equal("\"Fail\"", TestWeb.Execute(await controller.ApiSso(), controller));
    }

    /// <summary>
    /// Passing an authentication type makes the identity report IsAuthenticated as true, which a
    /// plain ClaimsIdentity would not.
    /// </summary>
    private static ClaimsPrincipal SignedIn(string a_name) =>
      new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, a_name) }, "ApplicationCookie"));

    [Fact]
    public async Task ChangePassword_ReplacesThePassword()
    {
      var controller = TestWeb.Attach(new ChangePasswordController(), NewRequest(SignedIn("alice")));

      var json = TestWeb.Execute(await controller.Api(new ChangePasswordViewModel { CurrentPassword = Password, NewPassword = "N3w-secret!", ConfirmPassword = "N3w-secret!" }), controller);

      Assert.Equal("{\"succeeded\":true,\"errors\":[]}", json);
      // Checked through the manager against the stored hash, so this proves the store was updated
      // and not just that the response reported success.
      Assert.True(await m_userManager.CheckPasswordAsync(m_alice, "N3w-secret!"));
    }

    [Theory]
    [InlineData(Password, "N3w-secret!", "other", "The passwords do not match.")]
    [InlineData("wrong", "N3w-secret!", "N3w-secret!", "Incorrect password.")]
    public async Task ChangePassword_RefusesAndKeepsTheOldPassword(string a_current, string a_new, string a_confirm, string a_error)
    {
      var controller = TestWeb.Attach(new ChangePasswordController(), NewRequest(SignedIn("alice")));

      var json = TestWeb.Execute(await controller.Api(new ChangePasswordViewModel { CurrentPassword = a_current, NewPassword = a_new, ConfirmPassword = a_confirm }), controller);

      Assert.Equal("{\"succeeded\":false,\"errors\":[\"" + a_error + "\"]}", json);
      // After a refusal the original password must still verify.
      Assert.True(await m_userManager.CheckPasswordAsync(m_alice, Password));
    }

    [Fact]
    public void AuthenticationLog_RequiresAUserAndAFailureReason()
    {
      // A whitespace-only reason and an empty user name both count as missing and raise
      // ArgumentNullException.
      Assert.Throws<System.ArgumentNullException>(() => UserAuthenticationLog.OnUnsuccessfullLogin("alice", " ", "127.0.0.1", "s1"));
      Assert.Throws<System.ArgumentNullException>(() => UserAuthenticationLog.OnLogout("", "127.0.0.1", "s1"));
    }

    [Fact]
    public void SessionRegistry_TracksUsersBySession()
    {
      Assert.True(SessionHelper.RegisterSession("session-a", "alice"));
      // Registering an existing session returns false. The unregister below still reports the
      // second user name, so the entry was replaced anyway.
      Assert.False(SessionHelper.RegisterSession("session-a", "bob"));

      Assert.True(SessionHelper.UnregisterSession("session-a", out var userName));
      Assert.Equal("bob", userName);
      // A second unregister finds nothing. An unknown session reports DateTime.MinValue as its
      // last activity.
      Assert.False(SessionHelper.UnregisterSession("session-a", out _));
      Assert.Equal(System.DateTime.MinValue, SessionHelper.GetLastActivity("session-a"));
    }
  }
}
