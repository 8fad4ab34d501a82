/*
 * Ties each ASP.NET application event to one project-specific handler object chosen at
 * construction, and adds shared behaviour around those calls. The static constructor initializes
 * environment configuration once per AppDomain, before any instance exists. Each instance finds or
 * creates its ProjectSpecifiedHttpApplication and hands itself over as CurrentHttpApplication,
 * because that object's default header methods write to this application's Response. Most events
 * only forward to the handler. Start, PreSendRequestHeaders, BeginRequest, Error, End and
 * Session_End also do their own work: cookie hardening, redirects to the correctly cased path, an
 * error fallback, and session cleanup and logout logging.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Helpers;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.Cookies;
using RentaRel.Framework.Caching;
using RentaRel.Framework.Caching.WebCache;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc.Common.Log;
using RentaRel.Framework.Mvc.Common.Utils;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Features.Home;
using RentaRel.Framework.Mvc.Helpers;
using RentaRel.Framework.Mvc.HttpHandlers;
using RentaRel.Framework.Mvc.Localization;
using RentaRel.Framework.Mvc.Resources;
using RentaRel.Framework.Mvc.Routing;
using RentaRel.Framework.Validation;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Mvc
{
    /// <summary>
    /// Prostsza posrednia klasa od ktorej dziedziczy kazda aplikacja Http
    /// </summary>
    public abstract class MvcApplicationBase : HttpApplication
    {
        private readonly ProjectSpecifiedHttpApplication m_projectSpecifiedHttpApplication;

        /// <summary>
        /// Runs before any constructor. The environment name is resolved through ConfigReplacer, so
        /// Initialize must come first.
        /// </summary>
        static MvcApplicationBase()
        {
            EnvironmentConfigurationLifetimeManager.Instance.Initialize();
            Environment.Environment.Name = ConfigReplacer.Default.GetMapped("{common.param.environment}");
        }

        protected MvcApplicationBase()
        {
            try
            {
                // A ReflectionTypeLoadException hides its real causes in LoaderExceptions, so each
                // one is logged separately before the exception is rethrown.
                this.m_projectSpecifiedHttpApplication = AppSpecificHttpApplication();
                this.m_projectSpecifiedHttpApplication.CurrentHttpApplication = this;
            }
            catch (ReflectionTypeLoadException ex)
            {
                string applicationError = Lang.ApplicationError;
                foreach (Exception loaderException in ex.LoaderExceptions)
                    Logger.LogError(applicationError, loaderException);
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError(Lang.ApplicationError, ex);
                throw;
            }
            this.RegisterWindowsAuthentication();
        }

        /// <summary>
        /// Searches the assembly holding the base type of the compiled Global.asax type for classes
        /// assignable to ProjectSpecifiedHttpApplication. It creates each through its parameterless
        /// constructor. SingleOrDefault throws if two or more are found. With none, or no assembly,
        /// it falls back to MvcProjectSpecifiedHttpApplication.
        /// </summary>
        private static ProjectSpecifiedHttpApplication AppSpecificHttpApplication()
        {
            Assembly asembly = BuildManager.GetGlobalAsaxType().BaseType?.Assembly;
            return (asembly == null
                    ? null
                    : asembly.GetTypes().Where<Type>(x => x.IsClass &&
                                                                             typeof(ProjectSpecifiedHttpApplication).IsAssignableFrom(x)).Select<Type, object>(
                        Activator.CreateInstance).Cast<ProjectSpecifiedHttpApplication>()
                    .SingleOrDefault<ProjectSpecifiedHttpApplication>()) ?? new MvcProjectSpecifiedHttpApplication();
        }

        public virtual void Application_Start(object sender, EventArgs e)
        {
            // The handler's VirtualPathProvider is registered before areas are registered. By
            // default it is just the current HostingEnvironment provider.
            HostingEnvironment.RegisterVirtualPathProvider(this.m_projectSpecifiedHttpApplication.VirtualPathProvider);
            AreaRegistration.RegisterAllAreas();
            AntiForgeryConfig.SuppressXFrameOptionsHeader = true;
            ApplicationCache.SetCacheRepositoryProvider(WebCacheRepositoryProvider.ProvideRepositoryInstance);
            this.m_projectSpecifiedHttpApplication.Application_Start(sender, e);
        }

        /// <summary>
        /// Header clean-up and the handler's cache and CSP headers are applied on every response.
        /// Cookie changes apply only when the handler uses session state, read-only included.
        /// </summary>
        public virtual void Application_PreSendRequestHeaders()
        {
            int num;
            this.RemoveResponseHeaders();
            this.m_projectSpecifiedHttpApplication.CustomCacheResponseHeaders();
            this.m_projectSpecifiedHttpApplication.CustomCspResponseHeaders();
            if ((this.Context.Handler is IRequiresSessionState || this.Context.Handler is IReadOnlySessionState))
            {
                num = 0;
                while (num < this.Response.Cookies.Count)
                {
                    // A cookie matches when its name contains any configured SecureCookies entry,
                    // ignoring case. For example, an entry "sessionid" matches a cookie named
                    // "ASP.NET_SessionId". The lambda reads num while Any runs, inside the current
                    // loop step.
                    if (SecurityMvcWebConfigurationSection.Current.SecureCookies.Any<string>(x =>
                            {
                                string lower1 = this.Response.Cookies[num].Name.ToLower();
                                string lower2 = x.ToLower();
                                return lower1.Contains(lower2);
                            }))
                    {
                        this.Response.Cookies[num].Path = HostingEnvironment.ApplicationVirtualPath;
                        this.Response.Cookies[num].HttpOnly = true;
                        // SameSite is Lax when ADFS is enabled and Strict otherwise. Secure is set
                        // for Always, or for SameAsRequest only when the request scheme is https.
                        SetSameSite(this.Response.Cookies[num], AdfsHelper.IsEnabled ? "Lax" : "Strict");
                        this.Response.Cookies[num].Secure = SecurityMvcWebConfigurationSection.Current.CookieSecureOption == CookieSecureOption.Always ||
                                                            SecurityMvcWebConfigurationSection.Current.CookieSecureOption == CookieSecureOption.SameAsRequest &&
                                                            this.Request.Url.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);
                    }
                    num++;
                }
            }
            this.m_projectSpecifiedHttpApplication.Application_PreSendRequestHeaders();
        }

        /// <summary>
        /// Order matters: the node is marked stopping, then the handler and expired-session cleanup
        /// run. Both run before Teardown, while configuration from the static constructor is still
        /// live. The node is marked stopped last.
        /// </summary>
        public virtual void Application_End(object sender, EventArgs e)
        {
            CommonNodeEnvSetup.SetStatusStopping(EnvNode.Default, true);
            this.m_projectSpecifiedHttpApplication.Application_End(sender, e);
            SessionHelper.DeleteExpiredSessions();
            EnvironmentConfigurationLifetimeManager.Instance.Teardown();
            CommonNodeEnvSetup.SetStatusStopped(EnvNode.Default, true);
        }

        /// <summary>
        /// For the "user" argument (any case), the cache key is built only when this request
        /// carries an authentication response grant. The user's roles are fetched by blocking on
        /// the async call and joined with an empty separator. All other cases use the base
        /// behaviour.
        /// </summary>
        public override string GetVaryByCustomString(HttpContext context, string arg)
        {
            if (arg.Equals("user", StringComparison.InvariantCultureIgnoreCase))
            {
                var owinContext = context.GetOwinContext();
                var grant = owinContext.Authentication.AuthenticationResponseGrant;
                if (grant != null)
                {
                    var userManager = owinContext.GetUserManager<UserManager<RentaRel.Framework.Authorization.Providers.Base.BaseIdentityUser>>();
                    var roles = userManager.GetRolesAsync(grant.Identity.GetUserId()).Result;
                    return FCollection.Join<string>(roles, string.Empty);
                }
            }
            return base.GetVaryByCustomString(context, arg);
        }

        public virtual void Application_AuthenticateRequest(object sender, EventArgs e)
        {
            this.m_projectSpecifiedHttpApplication.Application_AuthenticateRequest(sender, e);
        }

        public virtual void Application_BeginRequest(object sender, EventArgs e)
        {
            this.m_projectSpecifiedHttpApplication.HostNameValidate(this.Request);
            // The path check is case-sensitive. If the path holds the virtual path only in another
            // casing, that segment is swapped for the exact one and a 301 is sent. For example,
            // with virtual path "/App", "/app/home" becomes "/App/home". The handler's
            // BeginRequest still runs afterwards.
            if (!this.Request.Url.AbsolutePath.Contains(HostingEnvironment.ApplicationVirtualPath))
            {
                int num = this.Request.Url.AbsolutePath.ToLower().IndexOf(HostingEnvironment.ApplicationVirtualPath.ToLower());
                string str = this.Request.Url.AbsolutePath.Remove(num, HostingEnvironment.ApplicationVirtualPath.Length).Insert(num, HostingEnvironment.ApplicationVirtualPath);
                this.Response.Status = "301 Moved Permanently";
                this.Response.AddHeader("Location", str);
            }
            this.m_projectSpecifiedHttpApplication.Application_BeginRequest(sender, e);
        }

        public virtual void Application_EndRequest(object sender, EventArgs e)
        {
            this.m_projectSpecifiedHttpApplication.Application_EndRequest(sender, e);
        }

        /// <summary>
        /// Only exceptions thrown by the handler's own Application_Error reach this catch. They are
        /// logged as fatal. An ErrorLevel above 1 writes the exception text to the browser; any
        /// other level transfers to the static 500 page.
        /// </summary>
        public virtual void Application_Error(object sender, EventArgs e)
        {
            try
            {
                this.m_projectSpecifiedHttpApplication.Application_Error(sender, e);
            }
            catch (Exception ex)
            {
                Logger.LogFatal(Lang.ApplicationError, ex);
                if (((int)SecurityMvcWebConfigurationSection.Current.ErrorLevel) > 1)
                {
                    TryToSendErrorToBrowser(ex);
                }
                else
                {
                    Server.Transfer("~/ErrorPages/500.html");
                }
            }
        }

        /// <summary>
        /// Does nothing outside a request context. InnerText HTML-encodes the exception text inside
        /// the pre element. Clear discards any buffered output before the dump is written.
        /// </summary>
        private static void TryToSendErrorToBrowser(Exception globalExc)
        {
            HttpResponse http = HttpContext.Current?.Response;
            if (http == null)
                return;
            StringBuilder dump = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(dump))
            {
                using (HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter))
                {
                    using (HtmlGenericControl pre = new HtmlGenericControl("pre"))
                    {
                        pre.InnerText = globalExc.ToString();
                        pre.RenderControl(htmlTextWriter);
                    }
                }
            }
            http.Clear();
            http.Write(dump.ToString());
        }

        public virtual void Session_Start(object sender, EventArgs e)
        {
            this.m_projectSpecifiedHttpApplication.Session_Start(sender, e);
        }

        /// <summary>
        /// Runs after the handler. The logout is logged only when UnregisterSession reports the
        /// session and gives back its user name. Errors from the Forms sign-out are passed to
        /// IgnoreErrors.
        /// </summary>
        public virtual void Session_End(object sender, EventArgs e)
        {
            this.m_projectSpecifiedHttpApplication.Session_End(sender, e);

            var session = this.Session.SessionID;
            string userName;
            if (SessionHelper.UnregisterSession(session, out userName))
                UserAuthenticationLog.OnAutomaticLogout(userName, session);

            this.Session.Clear();
            if (FormsAuthentication.IsEnabled)
                LanguageUtils.IgnoreErrors(FormsAuthentication.SignOut);
        }

        public virtual bool CustomExceptionHandling()
        {
            return this.m_projectSpecifiedHttpApplication.CustomExceptionHandling();
        }

        public virtual void CheckConfigFiles()
        {
            this.m_projectSpecifiedHttpApplication.CheckConfigFiles();
        }

        public virtual void Application_AcquireRequestState(object sender, EventArgs e)
        {
            this.m_projectSpecifiedHttpApplication.Application_AcquireRequestState(sender, e);
        }

        /// <summary>
        /// HttpCookie.SameSite (.NET 4.7.2) is missing from Mono's System.Web, where naming it fails
        /// the whole method, so it is set through reflection wherever the runtime has it.
        /// </summary>
        private static void SetSameSite(HttpCookie a_cookie, string a_mode)
        {
            // Enum.Parse turns "Lax" or "Strict" into the property's own enum type. When the
            // runtime has no such property, the cookie is left unchanged.
            var property = typeof(HttpCookie).GetProperty("SameSite");
            property?.SetValue(a_cookie, Enum.Parse(property.PropertyType, a_mode));
        }

        private void RemoveResponseHeaders()
        {
            // Strips headers that reveal the server and framework versions.
            this.Response.Headers.Remove("Server");
            this.Response.Headers.Remove("X-AspNet-Version");
            this.Response.Headers.Remove("X-AspNetMvc-Version");
            this.Response.Headers.Remove("X-Powered-By");
        }
    }
}
