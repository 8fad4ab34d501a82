using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.Impl.Web;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.External.IUserInfo;
using RentaRel.Framework.Caching;
using RentaRel.Framework.Caching.WebCache;
using RentaRel.Framework.UserMessages.MessageContainer;
using RentaRel.Tests.VipCommunication;

namespace RentaRel.Tests.VipImpl
{
  /// <summary>
  /// A relying web application with the VIP sign-on handlers and modules, run by ASP.NET's own
  /// hosting in an application domain of its own over a folder holding its web.config, its
  /// certificates and a copy of the test binaries. The test plays the browser and the identity
  /// provider.
  /// </summary>
  public class VipSite : IDisposable
  {
    public const string IDENTITY_PROVIDER_URL = "http://idp.test/vip/SignOn.ashx";
    public const string FIRST_PAGE = "http://rp.test/app/Default.aspx";
    public const string LOG_ON_URL = "http://idp.test/vip/LogOn.aspx";

    public string Dir { get; }
    private static readonly Lazy<TestCertificate> Sm_requestCertificate = new Lazy<TestCertificate>(() => new TestCertificate("relying-application"));
    private static readonly Lazy<TestCertificate> Sm_identityProviderCertificate = new Lazy<TestCertificate>(() => new TestCertificate("identity-provider"));

    public TestCertificate RequestCertificate => Sm_requestCertificate.Value;
    public TestCertificate IdentityProviderCertificate => Sm_identityProviderCertificate.Value;
    public SiteHost Host { get; }

    public VipSite() : this(null)
    {
    }

    /// <param name="a_editConfig">Changes the web.config text before the site starts.</param>
    internal VipSite(Func<string, string> a_editConfig)
    {
      Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vipsite-" + Guid.NewGuid().ToString("N"))).FullName;
      string bin = Directory.CreateDirectory(Path.Combine(Dir, "bin")).FullName;
      // The relying site has no OWIN start-up: the OWIN host that RentaRel.Framework.Mvc brings stays out of its bin.
      foreach(string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").Where(a_file => !a_file.EndsWith("Microsoft.Owin.Host.SystemWeb.dll")))
      {
        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
      }
      string config = WebConfig(RequestCertificate.WritePfx(Dir, "app-request.pfx"),
                                IdentityProviderCertificate.WriteCer(Dir, "idp-response.cer"));
      File.WriteAllText(Path.Combine(Dir, "web.config"), a_editConfig == null ? config : a_editConfig(config));
      Host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/app", Dir);
    }

    public void Dispose()
    {
      Directory.Delete(Dir, true);
    }

    /// <summary>
    /// A token as the identity provider signs it, valid from an hour ago for an hour.
    /// </summary>
    public string SignedToken(params string[][] a_claims)
    {
      return IdentityProviderToken.Create(IdentityProviderCertificate.Key, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1), a_claims);
    }

    public static readonly string[][] USER_CLAIMS =
    {
      new[] { "Roles", "ROLE_A", "ROLE_B" },
      new[] { "AccountInfo", "Id|7", "Name|jkowalski", "FirstName|Jan", "Surname|Kowalski", "City|Gdańsk" },
      new[] { "CurrentUnit", "Id|12", "Name|Centrala", "PrimaryId|C1", "UniqueId|3f2504e0-4f89-11d3-9a0c-0305e82c3301" },
      new[] { "CurrentProfile", "Id|3" }
    };

    private static string WebConfig(string a_requestCertPath, string a_responseCertPath)
    {
      const string IMPL = "RentaRel.Framework.AuthorizationProviders.VipImpl.Web";
      const string READERS = IMPL + ".UserCollector.Readers";
      const string MODULES = "RentaRel.Framework.SecurityModules.VIP";
      string tests = typeof(SiteHost).Assembly.GetName().Name;
      return $@"<?xml version=""1.0""?>
<configuration>
  <configSections>
    <section name=""IdentityProvider.Config"" type=""RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.IPConfiguration, RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web"" />
    <section name=""APRedirects"" type=""RentaRel.Framework.AuthorizationProviders.Impl.Web.Configuration.RedirectAuthorizationProviderConfigurationSection, RentaRel.Framework.AuthorizationProviders.Impl.Web"" />
    <section name=""VExceptionHandler"" type=""VExceptionHandler.Configuration.ConfigReader, RentaRel.Framework.AuthorizationProviders.Impl.Web"" />
    <section name=""nlog"" type=""NLog.Config.ConfigSectionHandler, NLog"" />
  </configSections>
  <appSettings>
    <add key=""SystemTimeZone"" value=""Local"" />
  </appSettings>
  <IdentityProvider.Config firstPage=""{FIRST_PAGE}"" redirect=""FORCE"" notAuthorizeAction=""/app/NotAuthorized.aspx"">
    <IdentityProvider url=""{IDENTITY_PROVIDER_URL}"" />
    <Readers>
      <Role type=""{READERS}.Roles.DefaultRoleReader,{IMPL}"" />
      <UserAccount type=""{READERS}.Account.DeafultAccountReader,{IMPL}"" />
      <Hierarchy type=""{READERS}.Units.DeafultUnitReader,{IMPL}"" />
      <Profile type=""{READERS}.Profile.DefaultProfileReader,{IMPL}"" />
    </Readers>
    <Request certPath=""{a_requestCertPath}"" certPwd=""{TestCertificate.PASSWORD}"" />
    <Response certPath=""{a_responseCertPath}"" />
    <UserCollector mode=""ANALYZE-USER"" container=""SESSION"" />
  </IdentityProvider.Config>
  <APRedirects>
    <LogOnApplicationUrl url=""{LOG_ON_URL}"" />
    <LogOffApplicationUrl url=""http://idp.test/vip/SignOut.aspx"" />
    <ChangePasswordApplicationUrl url=""http://idp.test/vip/ChangePassword.aspx"" />
  </APRedirects>
  <VExceptionHandler>
    <Logger name=""Web"" />
    <SaveException mode=""ALWAYS"" />
    <AfterException redirectToPage=""{FIRST_PAGE}"" />
    <ViewException mode=""DETAILS"" />
  </VExceptionHandler>
  <nlog>
    <targets><target name=""memory"" type=""Memory"" layout=""${{logger}}|${{message}}"" /></targets>
    <rules><logger name=""*"" minlevel=""Debug"" writeTo=""memory"" /></rules>
  </nlog>
  <system.web>
    <httpHandlers>
      <add verb=""*"" path=""VIP.SignOn"" type=""{IMPL}.FrontController, {IMPL}"" />
      <add verb=""*"" path=""VIP.LogOut"" type=""{IMPL}.Logout, {IMPL}"" />
      <add verb=""*"" path=""VIP.ChangeUnit"" type=""{IMPL}.ChangeUnit, {IMPL}"" />
      <add verb=""*"" path=""WhoAmI.test"" type=""RentaRel.Tests.VipImpl.WhoAmIHandler, {tests}"" />
      <add verb=""*"" path=""Secured.test"" type=""RentaRel.Tests.VipImpl.SecuredHandler, {tests}"" />
      <add verb=""*"" path=""Error.test"" type=""RentaRel.Tests.VipImpl.ErrorPage, {tests}"" />
      <add verb=""*"" path=""Run.test"" type=""RentaRel.Tests.VipImpl.RunHandler, {tests}"" />
    </httpHandlers>
    <httpModules>
      <add name=""ThreadAuthentication"" type=""{MODULES}.ThreadAuthenticationModule, {MODULES}"" />
      <add name=""SecurityException"" type=""{MODULES}.SecurityExceptionModule, {MODULES}"" />
    </httpModules>
    <sessionState mode=""InProc"" />
    <customErrors mode=""Off"" />
  </system.web>
</configuration>";
    }
  }

  /// <summary>
  /// The same application with other choices in its web.config: a role reader named without its
  /// assembly, log-out redirecting only to a defined page, and error reports kept until the user
  /// confirms them and shown as a plain message.
  /// </summary>
  public sealed class OtherwiseConfiguredVipSite : VipSite
  {
    public OtherwiseConfiguredVipSite()
      : base(a_config => a_config
               .Replace("Roles.DefaultRoleReader,RentaRel.Framework.AuthorizationProviders.VipImpl.Web", "Roles.DefaultRoleReader")
               .Replace("redirect=\"FORCE\"", "redirect=\"IF-DEFINED\"")
               .Replace("<SaveException mode=\"ALWAYS\" />", "<SaveException mode=\"BY_CONFIRMATION\" />")
               .Replace("<ViewException mode=\"DETAILS\" />", "<ViewException mode=\"SIMPLE_MESSAGE\" />"))
    {
    }
  }

  /// <summary>
  /// The test classes that share one running site of each configuration.
  /// </summary>
  [Xunit.CollectionDefinition(NAME)]
  public class VipSiteCollection : Xunit.ICollectionFixture<VipSite>
  {
    public const string NAME = "VipSite";
  }

  [Xunit.CollectionDefinition(NAME)]
  public class OtherwiseConfiguredVipSiteCollection : Xunit.ICollectionFixture<OtherwiseConfiguredVipSite>
  {
    public const string NAME = "OtherwiseConfiguredVipSite";
  }

  /// <summary>
  /// Lives in the site's application domain: registers what the host application's start-up
  /// registers and serves the test's requests through the ASP.NET pipeline.
  /// </summary>
  public sealed class SiteHost : MarshalByRefObject
  {
    /// <summary>
    /// Code the test runs inside a request of this site (see RunHandler).
    /// </summary>
    internal static Func<HttpContext, string, string> Sm_run;
    internal static string Sm_argument;

    public SiteHost()
    {
      // As Global.Application_Start of the identity provider's site does.
      ApplicationCache.SetCacheRepositoryProvider(WebCacheRepositoryProvider.ProvideRepositoryInstance);
      ObjectBuilder.RegisterType<IMessageCodeContainerLoader, MessageCodeContainerLoaderWeb>();
      ObjectBuilder.RegisterType<IAuthorizationProvider, SimpleAuthorizationProviderWeb>();
      ObjectBuilder.RegisterType<VExceptionHandler.UserInfo.IUserInfo, VIPUserInfo>();
    }

    public override object InitializeLifetimeService() => null;

    /// <param name="a_json">A JSON body posted instead of a form (a page's method).</param>
    public SiteResponse Request(string a_page, string a_cookie, IDictionary<string, string> a_form, IDictionary<string, string> a_headers, string a_json = null)
    {
      var output = new StringWriter();
      var request = new TestWorkerRequest(a_page, a_cookie, a_form, a_headers, output, a_json);
      HttpRuntime.ProcessRequest(request);
      if(!request.Done.WaitOne(TimeSpan.FromSeconds(30)))
      {
        throw new TimeoutException(a_page);
      }
      return new SiteResponse(request.Status, request.Location, request.Cookie, output.ToString());
    }

    /// <summary>
    /// Runs the code (a lambda that captures nothing, so that it crosses the domain) inside a
    /// request of the site; only one call at a time.
    /// </summary>
    public SiteResponse Run(Func<HttpContext, string, string> a_code, string a_argument, string a_cookie)
    {
      Sm_run = a_code;
      Sm_argument = a_argument;
      return Request("Run.test", a_cookie, null, null);
    }

    /// <summary>Turns off ASP.NET's watchers of the site's files, which unload the domain when they change.</summary>
    public void DisableWatchers() =>
      typeof(HttpRuntime).Assembly.GetType("System.Web.HttpApplicationFactory").GetMethod("DisableWatchers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);

    public string MemoryLog()
    {
      var target = NLog.LogManager.Configuration.FindTargetByName<NLog.Targets.MemoryTarget>("memory");
      return string.Join("\n", target.Logs);
    }
  }

  [Serializable]
  public sealed class SiteResponse
  {
    public SiteResponse(int a_status, string a_location, string a_cookie, string a_body)
    {
      Status = a_status;
      Location = a_location;
      Cookie = a_cookie;
      Body = a_body;
    }

    public int Status { get; }
    public string Location { get; }
    public string Cookie { get; }
    public string Body { get; }

    /// <summary>
    /// The action of the self-posting form that the post binding writes.
    /// </summary>
    public string FormAction => Regex.Match(Body, "<form action=\"([^\"]*)\"").Groups[1].Value;

    /// <summary>
    /// The form's PBB_ fields, decoded as the post binding parser decodes them.
    /// </summary>
    public Dictionary<string, string> PostedFields =>
      Regex.Matches(Body, "name=\"PBB_([^\"]+)\" value=\"([^\"]*)\"").Cast<Match>()
           .ToDictionary(a_m => a_m.Groups[1].Value, a_m => Encoding.Default.GetString(Convert.FromBase64String(a_m.Groups[2].Value)));

    /// <summary>
    /// The "key=value" lines a test handler writes.
    /// </summary>
    public Dictionary<string, string> Lines =>
      Body.Split('\n').Where(a_l => a_l.Contains("=")).ToDictionary(a_l => a_l.Substring(0, a_l.IndexOf('=')), a_l => a_l.Substring(a_l.IndexOf('=') + 1));
  }

  /// <summary>
  /// The browser: keeps the session cookie and posts forms as the post binding's page does.
  /// </summary>
  public sealed class Browser
  {
    private readonly SiteHost m_host;

    public Browser(VipSite a_site)
    {
      m_host = a_site.Host;
    }

    public string Cookie { get; private set; }

    public SiteResponse Get(string a_page, IDictionary<string, string> a_headers = null) => Send(a_page, null, a_headers);

    /// <summary>
    /// Posts the fields under the PBB_ prefix, base64-encoded, as PostBindingBuilder's form does.
    /// </summary>
    public SiteResponse PostBinding(string a_page, IDictionary<string, string> a_fields)
    {
      return Send(a_page, a_fields.ToDictionary(a_f => "PBB_" + a_f.Key, a_f => Convert.ToBase64String(Encoding.Default.GetBytes(a_f.Value))), null);
    }

    public SiteResponse Run(Func<HttpContext, string, string> a_code, string a_argument = null) => m_host.Run(a_code, a_argument, Cookie);

    private SiteResponse Send(string a_page, IDictionary<string, string> a_form, IDictionary<string, string> a_headers)
    {
      SiteResponse response = m_host.Request(a_page, Cookie, a_form, a_headers);
      Cookie = response.Cookie ?? Cookie;
      return response;
    }
  }

  internal sealed class TestWorkerRequest : SimpleWorkerRequest
  {
    private readonly string m_cookie;
    private readonly string m_path;
    private readonly byte[] m_body;
    private readonly IDictionary<string, string> m_headers;

    private readonly bool m_json;

    public TestWorkerRequest(string a_page, string a_cookie, IDictionary<string, string> a_form, IDictionary<string, string> a_headers, TextWriter a_output, string a_json = null)
      : base(a_page.Split('?')[0], a_page.Contains("?") ? a_page.Substring(a_page.IndexOf('?') + 1) : string.Empty, a_output)
    {
      m_cookie = a_cookie;
      m_path = a_page.Split('?')[0];
      m_headers = a_headers ?? new Dictionary<string, string>();
      if(a_form != null)
      {
        m_body = Encoding.ASCII.GetBytes(string.Join("&", a_form.Select(a_f => HttpUtility.UrlEncode(a_f.Key) + "=" + HttpUtility.UrlEncode(a_f.Value))));
      }
      m_json = a_json != null;
      m_body = m_json ? Encoding.UTF8.GetBytes(a_json) : m_body;
    }

    // The page's path as a whole (SimpleWorkerRequest takes all after its first segment for path info).
    public override string GetUriPath() => HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/" + m_path;

    // A page's method (Page.aspx/Method): what follows the page is its path info.
    private string PageFile => m_path.Contains(".aspx/") ? m_path.Substring(0, m_path.IndexOf(".aspx/") + 5) : m_path;

    public override string GetFilePath() => HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/" + PageFile;

    public override string GetPathInfo() => m_path.Substring(PageFile.Length);

    public override string GetFilePathTranslated() => Path.Combine(HttpRuntime.AppDomainAppPath, PageFile);

    public ManualResetEvent Done { get; } = new ManualResetEvent(false);
    public int Status { get; private set; }
    public string Location { get; private set; }
    public string Cookie { get; private set; }

    public override string GetHttpVerbName() => m_body == null ? "GET" : "POST";

    public override string GetKnownRequestHeader(int a_index)
    {
      if(a_index == HeaderCookie)
      {
        return m_cookie;
      }
      if(m_body != null && a_index == HeaderContentType)
      {
        return m_json ? "application/json; charset=utf-8" : "application/x-www-form-urlencoded";
      }
      if(m_body != null && a_index == HeaderContentLength)
      {
        return m_body.Length.ToString();
      }
      return base.GetKnownRequestHeader(a_index);
    }

    public override string GetUnknownRequestHeader(string a_name) => m_headers.TryGetValue(a_name, out string value) ? value : null;

    public override string[][] GetUnknownRequestHeaders() => m_headers.Select(a_h => new[] { a_h.Key, a_h.Value }).ToArray();

    public override byte[] GetPreloadedEntityBody() => m_body;

    public override bool IsEntireEntityBodyIsPreloaded() => true;

    public override void SendStatus(int a_statusCode, string a_statusDescription)
    {
      Status = a_statusCode;
      base.SendStatus(a_statusCode, a_statusDescription);
    }

    public override void SendKnownResponseHeader(int a_index, string a_value)
    {
      Header(GetKnownResponseHeaderName(a_index), a_value);
      base.SendKnownResponseHeader(a_index, a_value);
    }

    public override void SendUnknownResponseHeader(string a_name, string a_value)
    {
      Header(a_name, a_value);
      base.SendUnknownResponseHeader(a_name, a_value);
    }

    public override void EndOfRequest()
    {
      base.EndOfRequest();
      Done.Set();
    }

    private void Header(string a_name, string a_value)
    {
      if(string.Equals(a_name, "Location", StringComparison.OrdinalIgnoreCase))
      {
        Location = a_value;
      }
      // All cookies the response sets, as "name=value; name=value".
      if(string.Equals(a_name, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
      {
        Cookie = Cookie == null ? a_value.Split(';')[0] : Cookie + "; " + a_value.Split(';')[0];
      }
    }
  }
}
