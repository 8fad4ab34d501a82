/*
 * Hosts the scheduler site in an ASP.NET application domain of its own and drives its MVC log-in
 * and change-password pages as a browser would. SchedulerSite is shared through the class fixture:
 * it copies the site's files into a temporary folder, puts the test binaries in its bin and
 * creates the SiteHost. The tests keep a cookie jar: Send sends every stored cookie and merges the
 * ones each answer sets. LogIn posts the log-in form, while ChangePassword first loads its form to
 * take the anti-forgery token. The site and its users are shared across tests, so the password
 * change is made for the viewer, not the admin the other tests sign in as.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.SchedulerWeb
{
  /// <summary>
  /// The scheduler site (RentaRel.Scheduler.Web's Web.config, Global.asax and users) run by ASP.NET's own hosting over a copy in a folder
  /// of its own, with the test binaries as its bin.
  /// </summary>
  public sealed class SchedulerSite : IDisposable
  {
    public string Dir { get; }
    public SiteHost Host { get; }

    /// <summary>
    /// CallerFilePath gives this source file's path at compile time; the site project is found
    /// relative to it.
    /// </summary>
    private static string ThisFile([CallerFilePath] string a_thisFile = null) => a_thisFile;

    public SchedulerSite()
    {
      string site = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "..", "RentaRel.Scheduler.Web");
      Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "schedulersite-" + Guid.NewGuid().ToString("N"))).FullName;
      foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories)
                 .Where(a_f => !Regex.IsMatch(a_f.Substring(site.Length), @"^/(bin|obj|src)/|\.csproj$|NLog\.config$")))
      {
        Directory.CreateDirectory(Path.GetDirectoryName(Dir + file.Substring(site.Length)));
        File.Copy(file, Dir + file.Substring(site.Length));
      }
      string bin = Directory.CreateDirectory(Path.Combine(Dir, "bin")).FullName;
      // The programs too: MVC's start looks at every type of the bin's assemblies, and some of the tests' name theirs; xsp4's
      // is the session id manager Web.config names.
      foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(a_f => a_f.EndsWith(".dll") || a_f.EndsWith(".exe")))
        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
      Host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Dir);
    }

    /// <summary>
    /// The site's folder goes, its domain stays (see IdentityProviderSite.Delete).
    /// </summary>
    public void Dispose()
    {
      // Watchers are turned off before the delete, so removing the folder does not trigger them.
      Host.DisableWatchers();
      Directory.Delete(Dir, true);
    }
  }

  /// <summary>
  /// RentaRel.Framework.Mvc's log-in and change-password pages as the scheduler site routes them, asked for as a browser does.
  /// </summary>
  public class SchedulerSiteTests : IClassFixture<SchedulerSite>
  {
    private readonly SchedulerSite m_site;
    /// <summary>
    /// Cookies are kept by name. xUnit builds a new instance of this class for each test, so every
    /// test starts with an empty jar and signed out.
    /// </summary>
    private readonly Dictionary<string, string> m_cookies = new Dictionary<string, string>();

    public SchedulerSiteTests(SchedulerSite a_site)
    {
      m_site = a_site;
    }

    private SiteResponse Send(string a_page, IDictionary<string, string> a_form = null)
    {
      // All stored cookies go out as one Cookie header, joined with "; ".
      SiteResponse response = m_site.Host.Request(a_page, string.Join("; ", m_cookies.Select(a_c => a_c.Key + "=" + a_c.Value)), a_form, null);
      // The answer's cookies come in one string split on "; ". Each cookie is split at its first
      // '=', so a value may itself contain '='. A cookie set again under the same name replaces
      // the stored one.
      foreach (string cookie in (response.Cookie ?? "").Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries))
        m_cookies[cookie.Substring(0, cookie.IndexOf('='))] = cookie.Substring(cookie.IndexOf('=') + 1);
      return response;
    }

    private SiteResponse LogIn(string a_user, string a_password, string a_redirectTo = "") =>
      Send("log-in", new Dictionary<string, string> { ["UserName"] = a_user, ["Password"] = a_password, ["RedirectTo"] = a_redirectTo });

    private SiteResponse ChangePassword(string a_current, string a_new)
    {
      // The form's hidden __RequestVerificationToken is read from a GET of the page and posted
      // back along with the fields.
      string token = Regex.Match(Send("change-password").Body, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;
      return Send("change-password", new Dictionary<string, string>
      {
        ["__RequestVerificationToken"] = token, ["CurrentPassword"] = a_current, ["NewPassword"] = a_new, ["ConfirmPassword"] = a_new
      });
    }

    [Fact]
    public void LogIn_ShowsTheForm()
    {
      SiteResponse page = Send("log-in");

      Assert.Equal(200, page.Status);
      Assert.Contains("<form action=\"/log-in\" method=\"post\">", page.Body);
      Assert.Contains("<input id=\"UserName\" name=\"UserName\" type=\"text\" value=\"\" />", page.Body);
      Assert.Contains("<input id=\"Password\" name=\"Password\" type=\"password\" />", page.Body);
    }

    [Fact]
    public void LogIn_AWrongPasswordShowsTheFormAgainWithItsMessage()
    {
      SiteResponse page = LogIn("admin", "wrong");

      Assert.Equal(200, page.Status);
      Assert.Contains("<li>Invalid user name or password.</li>", page.Body);
      Assert.Contains("name=\"Password\"", page.Body);
    }

    [Fact]
    public void LogIn_TheRightPasswordRedirectsToTheLocalTargetAndSignsTheUserIn()
    {
      // A local RedirectTo target is kept as the redirect location after a successful log-in.
      Assert.Equal("/user-info", LogIn("admin", "Scheduler-admin-1", "/user-info").Location);

      Assert.Contains("\"displayName\":\"admin\"", Send("user-info").Body);
      // Clearing the jar signs the browser out, so the next log-in starts as a new visitor.
      m_cookies.Clear();
      Assert.Equal("/", LogIn("admin", "Scheduler-admin-1").Location);
    }

    [Fact]
    public void LogIn_ASignedInUserIsRedirectedToTheSitesRoot()
    {
      LogIn("admin", "Scheduler-admin-1");

      SiteResponse page = Send("log-in");

      // A visitor who is already signed in gets a 302 to the root instead of the form.
      Assert.Equal(302, page.Status);
      Assert.Equal("/", page.Location);
    }

    [Fact]
    public void ChangePassword_ShowsTheFormToASignedInUser()
    {
      LogIn("admin", "Scheduler-admin-1");

      SiteResponse page = Send("change-password");

      Assert.Equal(200, page.Status);
      Assert.Contains("<form action=\"/change-password\" method=\"post\"><input name=\"__RequestVerificationToken\"", page.Body);
      Assert.Contains("<input id=\"ConfirmPassword\" name=\"ConfirmPassword\" type=\"password\" />", page.Body);
    }

    [Fact]
    public void ChangePassword_AWrongCurrentPasswordIsShownOnTheForm()
    {
      LogIn("admin", "Scheduler-admin-1");

      SiteResponse page = ChangePassword("wrong", "N3w-secret!");

      Assert.Equal(200, page.Status);
      Assert.Contains("<li>Incorrect password.</li>", page.Body);
    }

    [Fact]
    public void ChangePassword_TheRightCurrentPasswordChangesItForTheNextLogIn()
    {
      LogIn("viewer", "Scheduler-viewer-1");

      // A successful change redirects to the root.
      Assert.Equal("/", ChangePassword("Scheduler-viewer-1", "N3w-secret!").Location);

      // With the cookies cleared, the old password is tried as a new visitor would try it, and
      // must now be refused.
      m_cookies.Clear();
      Assert.Contains("<li>Invalid user name or password.</li>", LogIn("viewer", "Scheduler-viewer-1").Body);
      Assert.Equal("/", LogIn("viewer", "N3w-secret!").Location);
    }
  }
}
