/*
 * Serves the scheduler's browser front end and issues its access token. Index gives the page its
 * settings and UserInfo reports who is signed in. ObtainToken asks the scheduler REST service for
 * a token carrying the user's permissions and stores it in an HttpOnly, SameSite=Strict cookie,
 * which LogOutController later expires under the same name. The static constructor runs once per
 * application domain and can register a certificate callback for the service host.
 */
using RentaRel.Scheduler.Contracts;
using RentaRel.Framework.Mvc;

namespace RentaRel.Scheduler.Web.Features.Scheduler
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Net;
  using System.Net.Security;
  using System.Security.Claims;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Web;
  using System.Web.Configuration;
  using System.Web.Mvc;

  using Microsoft.Owin.Security;

  using Client;
  using Client.Infrastructure;
  using Framework.Environment;
  using Framework.Authorization.Providers.Base;
  using Framework.Mvc.Extensions;
  using Framework.Mvc.Helpers;
  using Framework.Mvc.HttpHandlers;

  public class SchedulerController : MvcController
  {
    static SchedulerController()
    {
      SetCertificateValidation();
    }

    [HttpGet, AllowAnonymous]
    public ActionResult Index()
    {
      if (!User.Identity.IsAuthenticated && AdfsHelper.IsEnabled)
      {
        // Anonymous visitors are sent through the OWIN "Federation" challenge, and the empty
        // result writes nothing over the response the challenge sets up.
        this.HttpContext.GetOwinContext().Authentication.Challenge(new AuthenticationProperties(), @"Federation");
        return new EmptyResult();
      }

      // An empty or missing schedulerRestApiUrl makes the page call the service through the
      // relative ./scheduler-rest-proxy path.
      var schedulerRestApiUrl = System.Configuration.ConfigurationManager.AppSettings[@"schedulerRestApiUrl"];
      var model = new
      {
        serviceUrl = !String.IsNullOrEmpty(schedulerRestApiUrl) ? schedulerRestApiUrl : "./scheduler-rest-proxy",
        baseUrl = this.Request.GetBaseUrl(),
        appName = WebConfigurationManager.AppSettings[@"ApplicationName"],
        environmentType = WebConfigurationManager.AppSettings[@"EnvironmentType"],
        winAuthEnabled = WindowsAuthExtensions.Enabled,
        winAuthAutologin = WindowsAuthExtensions.Autologin,
        adfsEnabled = AdfsHelper.IsEnabled,
        machineName = Framework.Environment.Environment.PhysicalMachineName,
        applicationVersion = Framework.Environment.Environment.Version
      };
      return this.View(model);
    }

    [HttpGet, AllowAnonymous]
    public ActionResult UserInfo()
    {
      if (!User.Identity.IsAuthenticated)
      {
        // Anonymous callers get JSON null rather than an error status.
        return this.JsonApi(null);
      }

      var identity = new BaseIdentityPrincipal(this.User);
      var model = new UserInformation
      {
        DisplayName = identity.DisplayName,
        Roles = identity.FormattedRoles.ToArray(),
        ChangePasswordIsSupported = identity.ChangePasswordIsSupported
      };
      return this.JsonApi(model);
    }

    [HttpGet, AllowAnonymous]
    public async Task<ActionResult> ObtainToken()
    {
      if (!User.Identity.IsAuthenticated)
      {
        return new HttpStatusCodeResult(HttpStatusCode.Unauthorized);
      }

      var languageCookie = Request.Cookies.Get("rentarel.arch.web.user_language");
      if (languageCookie != null)
      {
        // When the language cookie is present, it sets this thread's UI culture before the token
        // is requested.
        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(languageCookie.Value);
      }

      var body = new TokenBody
      {
        SecretKey = System.Configuration.ConfigurationManager.AppSettings[@"schedulerRestApiSecretKey"],
        TokenData = new TokenData
        {
          UserName = User.Name,
          Permissions = this.GetPermissions()
        }
      };
      var client = new SchedulerClientApi(SchedulerReverseProxy.SchedulerServiceRestApiUrl);
      string token;
      // A ServiceUnavailableException is logged and turned into a 500, and a null token also gives
      // a 500. Only a real token leads to the cookie and a 200.
      try
      {
        token = await client.GetTokenAsync(body);
      }
      catch (ServiceUnavailableException ex)
      {
        Framework.Mvc.Helpers.OperationsSummary.ContextOperationMessages.AddError(ex.Message);
        Framework.Log.Logger.LogError("Problem z połączeniem do usługi " + SchedulerReverseProxy.SchedulerServiceRestApiUrl + ".", ex);
        return new HttpStatusCodeResult(HttpStatusCode.InternalServerError);
      }
      if (token == null)
      {
        return new HttpStatusCodeResult(HttpStatusCode.InternalServerError);
      }

      SetCookies(token);

      return new HttpStatusCodeResult(HttpStatusCode.OK);
    }

    /// <summary>
    /// Example: schedulerServiceName "scheduler" gives "scheduler.token", and a missing setting
    /// gives ".token".
    /// </summary>
    public static string TokenCookie { get { return System.Configuration.ConfigurationManager.AppSettings[@"schedulerServiceName"] + ".token"; } }

    private void SetCookies(string token)
    {
      this.Response.Cookies.Add(StrictCookie(new HttpCookie(TokenCookie, token)
      {
        HttpOnly = true
      }));
      // Script can't read the HttpOnly cookie, so this header hands the client the payload that
      // JwtTokenHelpers.GetPayload takes from the token.
      this.Response.Headers.Add("sch-token-data", JwtTokenHelpers.GetPayload(token));
    }

    /// <summary>
    /// HttpCookie.SameSite (.NET 4.7.2) is missing from Mono's System.Web, where naming it fails the whole
    /// method, so SameSite=Strict is set through reflection wherever the runtime has it.
    /// </summary>
    internal static HttpCookie StrictCookie(HttpCookie a_cookie)
    {
      var property = typeof(HttpCookie).GetProperty("SameSite");
      // Where the runtime lacks SameSite, ?. leaves the cookie unchanged. The same instance is
      // returned, so callers can wrap a new cookie inline.
      property?.SetValue(a_cookie, Enum.Parse(property.PropertyType, "Strict"));
      return a_cookie;
    }

    private static void SetCertificateValidation()
    {
      // Convert.ToBoolean gives false for a missing setting, so the callback is added unless the
      // setting is true. A non-boolean value throws inside the static constructor.
      if (!Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["schedulerRestApiCertValidation"]))
      {
        // Certificates with no policy errors pass as usual, and others pass only for requests to
        // the scheduler service.
        ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
          sslPolicyErrors == SslPolicyErrors.None || IsSchedulerServiceRequest(sender);
      }
    }

    private static bool IsSchedulerServiceRequest(object sender)
    {
      var request = sender as HttpWebRequest;
      Uri serviceUri;
      return request != null
        && Uri.TryCreate(Convert.ToString(SchedulerReverseProxy.SchedulerServiceRestApiUrl), UriKind.Absolute, out serviceUri)
        && Uri.Compare(request.RequestUri, serviceUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
    }

    private Permission[] GetPermissions()
    {
      var fullPermissions = (System.Configuration.ConfigurationManager.AppSettings["schedulerPermissionsFull"]
        ?.Split(';')
        .Select(r => r.Trim())
        ?? Enumerable.Empty<string>()).ToList();

      // Full roles are checked first, so a user in both lists gets Read and Write. Example:
      // "Admin; Planner" yields Admin and Planner, and a role " planner" matches after trimming,
      // ignoring case. A missing setting matches nothing, and with no match at all the result is
      // empty.
      if (User.Roles.Select(r => r.Trim()).Intersect(fullPermissions, StringComparer.OrdinalIgnoreCase).Any())
      {
        return new[] {Permission.Read, Permission.Write};
      }

      var readonlyPermissions = (System.Configuration.ConfigurationManager.AppSettings["schedulerPermissionsReadOnly"]
        ?.Split(';')
        .Select(r => r.Trim())
        ?? Enumerable.Empty<string>()).ToList();

      if (User.Roles.Select(r => r.Trim()).Intersect(readonlyPermissions, StringComparer.OrdinalIgnoreCase).Any())
      {
        return new[] {Permission.Read};
      }

      return new Permission[] { };
    }

    #region UserInformation

    public class UserInformation
    {
      public string DisplayName
      {
        get;
        set;
      }

      public System.Collections.Generic.IReadOnlyCollection<string> Roles
      {
        get;
        set;
      }

      public bool ChangePasswordIsSupported
      {
        get;
        set;
      }
    }

    #endregion UserInformation
  }
}
