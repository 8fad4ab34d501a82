/*
 * Tests query-string encryption of URLs, the permissions authorization attribute and the
 * business-operation counter filter. Each group first configures the shared security settings
 * through TestWeb.Security, then builds MVC contexts by hand around small nested controllers. The
 * filters therefore see real action descriptors and HTTP method attributes. Outcomes are read from
 * the filter context, where a null Result means the request was let through.
 */
using System;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Mvc.Filters.Attributes;
using RentaRel.Framework.Mvc.Filters.BusinessLimits;
using RentaRel.Framework.Mvc.Security;
using Xunit;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  [Collection("RentaRel.Framework.Mvc web")]
  public class SecurityTests
  {
    #region Query-string encryption

    [Fact]
    public void UrlEncryptor_EncryptedQueryStringComesBackDecrypted()
    {
      TestWeb.Security(a_encrypt: true);

      var encrypted = UrlEncryptor.EncryptUrl("/orders/edit?id=42&mode=view");

      // The whole query is replaced by a single params value, so the original id no longer appears
      // in the URL.
      Assert.StartsWith("/orders/edit?params=", encrypted);
      Assert.DoesNotContain("42", encrypted);
      Assert.Equal("/orders/edit?id=42&mode=view", UrlEncryptor.DecryptUrl(encrypted));
      // DecryptQueryString returns the decoded values readable by key.
      Assert.Equal("42", UrlEncryptor.DecryptQueryString(encrypted)["id"]);
    }

    [Fact]
    public void UrlEncryptor_RefusesATamperedHash()
    {
      TestWeb.Security(a_encrypt: true);
      var encrypted = UrlEncryptor.EncryptUrl("/orders/edit?id=42");

      // Both changing the hash value after &h= and cutting off the hash part must raise
      // ArgumentException.
      Assert.Throws<ArgumentException>(() => UrlEncryptor.DecryptUrl(encrypted.Replace("&h=", "&h=A")));
      Assert.Throws<ArgumentException>(() => UrlEncryptor.DecryptUrl(encrypted.Substring(0, encrypted.IndexOf("&h=", StringComparison.Ordinal))));
    }

    [Theory]
    [InlineData(true, false, false)]
    [InlineData(true, true, true)]
    [InlineData(false, false, true)]
    public void UrlEncryptor_PlainQueryStringPassesOnlyWhereAllowed(bool a_encrypt, bool a_allowUnencrypted, bool a_passes)
    {
      TestWeb.Security(a_encrypt, a_allowUnencrypted);

      if (a_passes)
      {
        // VerifyUrl signals refusal only by throwing. Here it must not throw, and DecryptUrl must
        // return the plain URL unchanged.
        UrlEncryptor.VerifyUrl("/orders/edit?id=42");
        Assert.Equal("/orders/edit?id=42", UrlEncryptor.DecryptUrl("/orders/edit?id=42"));
      }
      else
      {
        Assert.Throws<ArgumentException>(() => UrlEncryptor.VerifyUrl("/orders/edit?id=42"));
      }
    }

    #endregion

    #region Permissions

    /// <summary>
    /// Public so that the reflected descriptors below can find a real Edit method.
    /// </summary>
    public class OrdersController : Controller
    {
      public ActionResult Edit() => null;
    }

    /// <summary>
    /// Builds an authorization context for a request carrying a_user. Passing null gives the
    /// anonymous case tested further down.
    /// </summary>
    private static System.Web.Mvc.AuthorizationContext Authorize(ClaimsPrincipal a_user)
    {
      var context = new HttpContextWrapper(TestWeb.NewRequest("http://localhost/orders/edit", a_user));
      var controllerDescriptor = new ReflectedControllerDescriptor(typeof(OrdersController));
      return new System.Web.Mvc.AuthorizationContext(new ControllerContext(context, new RouteData(), new OrdersController()),
        new ReflectedActionDescriptor(typeof(OrdersController).GetMethod("Edit"), "Edit", controllerDescriptor));
    }

    private static ClaimsPrincipal UserWithRights(params string[] a_rights)
    {
      // Giving the identity an authentication type marks it as authenticated. Each right then
      // becomes its own claim of the right claim type.
      var identity = new ClaimsIdentity("ApplicationCookie");
      identity.AddClaim(new Claim(ClaimTypes.Name, "alice"));
      foreach (var right in a_rights)
        identity.AddClaim(new Claim(BaseIdentityPrincipal.RIGHT_CLAIM_TYPE, right));
      return new ClaimsPrincipal(identity);
    }

    [Theory]
    [InlineData("Orders.Edit", true)]
    [InlineData("Orders.Edit,Orders.Read", true)]
    [InlineData("Orders.Edit,Orders.Delete", false)]
    [InlineData("Orders.Delete", false)]
    [InlineData(null, true)]
    public void Permissions_AllowOnlyUsersHoldingEveryRight(string a_rights, bool a_allowed)
    {
      var context = Authorize(UserWithRights("Orders.Edit", "Orders.Read"));

      new PermissionsAttribute { Rights = a_rights }.OnAuthorization(context);

      Assert.Equal(a_allowed, context.Result == null);
    }

    [Fact]
    public void Permissions_RefuseAnAnonymousUserBeforeLookingAtRights()
    {
      var context = Authorize(null);

      new PermissionsAttribute().OnAuthorization(context);

      // No rights are required, yet an anonymous user still gets HttpUnauthorizedResult, so
      // authentication is checked first.
      Assert.IsType<HttpUnauthorizedResult>(context.Result);
    }

    #endregion

    #region Business limits

    private sealed class FixedLimit : IBusinessOperationsLimitProvider
    {
      /// <summary>
      /// Every operation gets a limit of 2.
      /// </summary>
      public int GetLimitFor(BusinessOperationContext operation) => 2;
    }

    /// <summary>
    /// Counts audit calls instead of writing them anywhere, so the test can assert how often each
    /// was made.
    /// </summary>
    private sealed class CountingAudit : IBusinessOperationAudit
    {
      public int Breaches;
      public int Warnings;
      public void OperationLimitBreached(BusinessOperationContext context) => Breaches++;
      public void OperationLimitBreachedLogWarning(BusinessOperationContext context) => Warnings++;
    }

    public class LimitedController : Controller
    {
      [HttpPost]
      public ActionResult Save() => null;

      [HttpGet]
      public ActionResult Show() => null;
    }

    private static ActionExecutingContext Executing(string a_action)
    {
      // Relies on HttpContext.Current, so the test starts a request before building contexts.
      var context = new HttpContextWrapper(HttpContext.Current);
      var descriptor = new ReflectedActionDescriptor(typeof(LimitedController).GetMethod(a_action), a_action, new ReflectedControllerDescriptor(typeof(LimitedController)));
      return new ActionExecutingContext(new ControllerContext(context, new RouteData(), new LimitedController()), descriptor, new System.Collections.Generic.Dictionary<string, object>());
    }

    [Fact]
    public void BusinessLimits_RefusePostsOverTheLimitAndAuditTheFirstBreach()
    {
      // An authenticated user with no rights; the counter reads the user through
      // HttpContextCurrentUser.
      TestWeb.NewRequest("http://localhost/limited/save", UserWithRights());
      var audit = new CountingAudit();
      // The filter selects POST actions, the memory store applies FixedLimit, and breaches go to
      // the counting audit.
      var counter = new BusinessOperationCounter(new CachedBusinessOperationFilter(new AllHttpPostActionsFilter()),
        new MemoryBusinessOperationsStore(new FixedLimit()), new HttpContextCurrentUser(), audit);

      var results = new ActionResult[4];
      // Four POSTs against a limit of 2: calls one and two pass with a null Result, calls three
      // and four get status 429.
      for (var i = 0; i < results.Length; i++)
      {
        var context = Executing("Save");
        counter.OnActionExecuting(context);
        results[i] = context.Result;
      }
      var get = Executing("Show");
      // A GET action is not selected by the POST filter, so it is neither counted nor refused.
      counter.OnActionExecuting(get);

      Assert.Null(results[0]);
      Assert.Null(results[1]);
      Assert.Equal(429, ((HttpStatusCodeResult)results[2]).StatusCode);
      Assert.Equal(429, ((HttpStatusCodeResult)results[3]).StatusCode);
      Assert.Null(get.Result);
      // Two requests were refused but the audit was called once, on the first breach only.
      Assert.Equal(1, audit.Breaches);
      Assert.Equal(1, audit.Warnings);
    }

    #endregion
  }
}
