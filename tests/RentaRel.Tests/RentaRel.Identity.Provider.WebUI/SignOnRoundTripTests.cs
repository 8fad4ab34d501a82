/*
 * Runs a private copy of the identity provider site in-process under ASP.NET hosting and drives
 * its sign-on like a browser. Each step follows the response's form action and posts back its
 * inputs, carrying the session cookie forward. IdentityProviderSite seeds the first administrator,
 * copies the site and the test assemblies to a temporary folder, generates certificates and
 * rewrites Web.config before creating the host. Dispose deletes that folder after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;
using RentaRel.Tests.Account;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>
  /// The identity provider site (RentaRel.Identity.Provider.WebUI's markup, Web.config and Global.asax, certificates made by its make-certs.sh)
  /// run by ASP.NET's own hosting over a copy in a folder of its own, its first administrator from the shipped seed.
  /// </summary>
  public sealed class IdentityProviderSite
  {
    public string Dir { get; }
    public SiteHost Host { get; }

    public IdentityProviderSite([CallerFilePath] string a_thisFile = null)
    {
      // Three levels up from this source file's folder, so the tests need the source tree where it
      // was built.
      string site = Path.Combine(Path.GetDirectoryName(a_thisFile), "..", "..", "..", "RentaRel.Identity.Provider.WebUI");
      // xUnit builds a new test class instance per test, so this seed script runs before every
      // test.
      VipBackEnd.Execute(File.ReadAllText(Path.Combine(site, "..", "Vip.DataAccess", "sql", "vip_first_admin.sql")));
      Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "idpsite-" + Guid.NewGuid().ToString("N"))).FullName;
      // Relative paths start with "/", so the pattern drops top-level bin, obj, src and App_Data,
      // project files and NLog.config.
      foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories)
                 .Where(a_f => !Regex.IsMatch(a_f.Substring(site.Length), @"^/(bin|obj|src|App_Data)/|\.csproj$|NLog\.config$")))
      {
        // The relative path keeps its leading separator, so plain concatenation with Dir yields a
        // path inside the copy.
        Directory.CreateDirectory(Path.GetDirectoryName(Dir + file.Substring(site.Length)));
        File.Copy(file, Dir + file.Substring(site.Length));
      }
      string bin = Directory.CreateDirectory(Path.Combine(Dir, "bin")).FullName;
      // The site's bin gets the same assemblies the tests loaded, apart from
      // Microsoft.Owin.Host.SystemWeb.dll.
      foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").Where(a_file => !a_file.EndsWith("Microsoft.Owin.Host.SystemWeb.dll")))
        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
      // Waits for the script so the certificates exist before Web.config is pointed at them.
      Process.Start("sh", Path.Combine(Dir, "make-certs.sh")).WaitForExit();
      string config = Path.Combine(Dir, "Web.config");
      // Relative certificate paths become absolute under the copy, port 19950 is dropped from the
      // local address, and the sessionIDManagerType attribute is removed.
      File.WriteAllText(config, File.ReadAllText(config).Replace("App_Data/certs/", Dir + "/App_Data/certs/").Replace("127.0.0.1:19950", "127.0.0.1")
                                                       .Replace(" sessionIDManagerType=\"Xsp4.ReusingSessionIDManager, xsp4\"", ""));
      // Returns a proxy to a SiteHost running in a new application domain rooted at Dir.
      Host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Dir);
    }

    /// <summary>
    /// The site's folder goes, its domain stays: ASP.NET's watchers would unload the domain, and on Mono 6.8 an
    /// unloaded domain that ran code can crash the test host natively later (see WcfServicesSite.Dispose).
    /// </summary>
    public void Delete()
    {
      Host.DisableWatchers();
      Directory.Delete(Dir, true);
    }
  }

  public class SignOnRoundTripTests : IDisposable
  {
    private readonly IdentityProviderSite m_site = new IdentityProviderSite();
    /// <summary>
    /// Holds the most recent cookie the site set; it is sent with every later request.
    /// </summary>
    private string m_cookie;

    public void Dispose() => m_site.Delete();

    private SiteResponse Send(string a_url, IDictionary<string, string> a_form)
    {
      // Action attributes arrive HTML-encoded, so they are decoded first; then any scheme, host
      // and leading dots or slashes are stripped, e.g. "../Default.aspx?a&amp;b" becomes
      // "Default.aspx?a&b".
      SiteResponse response = m_site.Host.Request(Regex.Replace(HttpUtility.HtmlDecode(a_url), "^(https?://[^/]+)?[./]*", ""), m_cookie, a_form, null);
      // A response that sets no cookie keeps the earlier one.
      m_cookie = response.Cookie ?? m_cookie;
      return response;
    }

    /// <summary>
    /// Inputs lacking a name or value attribute are skipped, and values are HTML-decoded; a
    /// repeated name makes ToDictionary throw.
    /// </summary>
    private static Dictionary<string, string> Inputs(string a_body) =>
      Regex.Matches(a_body, "<input[^>]*>").Cast<Match>()
           .Select(a_m => new { Name = Regex.Match(a_m.Value, "name=\"([^\"]*)\""), Value = Regex.Match(a_m.Value, "value=\"([^\"]*)\"") })
           .Where(a_i => a_i.Name.Success && a_i.Value.Success)
           .ToDictionary(a_i => a_i.Name.Groups[1].Value, a_i => HttpUtility.HtmlDecode(a_i.Value.Groups[1].Value));

    /// <summary>
    /// Takes the first form's action, or an empty string when the body has no form.
    /// </summary>
    private static string Action(SiteResponse a_response) => Regex.Match(a_response.Body, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public void TheAdministratorSignsOnAndTheApplicationAcceptsTheSignedAssertionWithItsClaims()
    {
      // The first response is a form that posts the sign-on request on to the log-on page.
      SiteResponse request = Send("VIP.SignOn", null);
      SiteResponse logOn = Send(Action(request), Inputs(request.Body));
      Dictionary<string, string> credentials = Inputs(logOn.Body);
      credentials["m_logOnControl$UserName"] = "admin";
      credentials["m_logOnControl$Password"] = "Vip-admin-1";

      SiteResponse answer = Send(Action(logOn), credentials);

      // The assertion travels base64-encoded in the PBB_SAMLResponse hidden input.
      string assertion = Encoding.Default.GetString(Convert.FromBase64String(Inputs(answer.Body)["PBB_SAMLResponse"]));
      Assert.True(TokenValidator.ValidateToken(assertion, Path.Combine(m_site.Dir, "App_Data", "certs", "idp-response.cer")));
      var claims = SecurityToken.CreateRequestedSecurityToken(assertion).Claims;
      Assert.Contains("VIP_USER_EDT", claims.GetValues("Roles"));
      Assert.Contains("Name|admin", claims.GetValues("AccountInfo"));
      // The admin pages, the identity provider's own relying application, take the user in and go on to the first page.
      Assert.EndsWith("/Default.aspx", Action(Send(Action(answer), Inputs(answer.Body))));
    }

    [Fact]
    public void TheLogOnPageSendsNoAssertionOfAnApplicationToTheAddressOfAnother()
    {
      string name = "h" + Guid.NewGuid().ToString("N").Substring(0, 8);
      // A random name avoids collisions between runs, and RETURNING gives the new application's
      // id.
      object app = VipBackEnd.Scalar("INSERT INTO RoleModuleApplication (APP_NAME, APP_ACTIVE, APP_PUBLISHED) VALUES (@p0, true, true) RETURNING APP_ID", name);
      SiteResponse logOn = Send("LogOn.aspx?AppId=" + app + "&AppUrl=" + HttpUtility.UrlEncode("http://127.0.0.1/"), null);
      Dictionary<string, string> credentials = Inputs(logOn.Body);
      credentials["m_logOnControl$UserName"] = "admin";
      credentials["m_logOnControl$Password"] = "Vip-admin-1";

      SiteResponse answer = Send(Action(logOn), credentials);

      // The row is removed before the assertion, so it is cleaned up even when the assertion
      // fails.
      VipBackEnd.Execute("DELETE FROM RoleModuleApplication WHERE APP_NAME = @p0", name);
      Assert.DoesNotContain("SAMLResponse", answer.Body);
    }
  }
}
