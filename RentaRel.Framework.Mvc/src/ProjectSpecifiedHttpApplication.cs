using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc.Common.Log;
using RentaRel.Framework.Mvc.Common.Utils;
using RentaRel.Framework.Mvc.Resources;
using RentaRel.Framework.Mvc.Helpers;

namespace RentaRel.Framework.Mvc
{
    /// <summary>
    /// Klasa bazowa dla HttpApplication.
    /// </summary>
    public abstract class ProjectSpecifiedHttpApplication
    {
        /// <summary>
        /// Zwraca VirtualPathProvider. 
        /// </summary>
        public virtual VirtualPathProvider VirtualPathProvider
        {
            get { return HostingEnvironment.VirtualPathProvider; }
        }

        /// <summary>
        /// Zwraca aktualną aplikację HTTP.
        /// </summary>
        public HttpApplication CurrentHttpApplication { get; internal set; }
        
        /// <summary>
        /// Waliduje czy host nie ma w nazwie podkreślenia.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public virtual void HostNameValidate(HttpRequest request)
        {
            // Called on every request from BeginRequest, so any host name containing an underscore
            // fails every request.
            if (request?.Url.Host.Contains("_") == true)
            {
                throw new Exception("Server hostname contains an underscore and this response sets a cookie. Internet Explorer does not permit cookies to be set on hostnames containing underscores. See http://support.microsoft.com/kb/316112 and https://en.wikipedia.org/wiki/Hostname.");
            }
        }

        /// <summary>
        /// Zdarzenie startu aplikacji.
        /// </summary>
        public virtual void Application_Start(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Zdarzenie zakończenia aplikacji.
        /// </summary>
        public virtual void Application_End(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Zdarzenie uwierzytelnienia użytkownika.
        /// </summary>
        public virtual void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Zdarzenie przy rozpoczęciu zapytań użytkownika.
        /// </summary>
        public virtual void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Przy zakończeniu zapytań użytkownika.
        /// </summary>
        public virtual void Application_EndRequest(object sender, EventArgs e)
        {
            // Without a current context the request is skipped, and no activity update happens.
            var request = HttpContext.Current?.Request;
            var sessionId = request != null ? SessionHelper.GetSessionID(request) : null;
            
            // Prevents from session refresh when only AJAX requests were being sent
            if (!string.IsNullOrEmpty(sessionId) && IsUserRequest(request))
                SessionHelper.UpdateSessionActivity(sessionId);
        }

        /// <summary>
        /// Przy wystąpieniu błędów w aplikacji.
        /// </summary>
        public virtual void Application_Error(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Zdarzenie startu sesji.
        /// </summary>
        public virtual void Session_Start(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Zdarzenie zakończenia sesji.
        /// </summary>
        public virtual void Session_End(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Przed wysłaniem nagłówków.
        /// </summary>
        public virtual void Application_PreSendRequestHeaders()
        {
        }

        /// <summary>
        /// Przy pobieraniu stanu żądania.
        /// </summary>
        public virtual void Application_AcquireRequestState(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Przy obsłudze wyjątków.
        /// </summary>
        public virtual bool CustomExceptionHandling()
        {
            return false;
        }

        /// <summary>
        /// Sprawdza czy konfiguracja web.config nie zawiera niepotrzebnych, podwójnych ustawień.
        /// </summary>
        public virtual void CheckConfigFiles()
        {
            // Any Web.config under the application root that contains "<appSettings>" stops the
            // check with an exception.
            CheckDoubledConfigLines("<appSettings>");
        }

        /// <summary>
        /// Rozszerzenie nagłówków odpowiedzi o dodatkowe wartości.
        /// </summary>
        public virtual void CustomCacheResponseHeaders()
        {
            // Any path containing "~/dist/" keeps its default caching. Every other response
            // becomes no-store, no-cache with max-age=0.
            if(HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.Contains("~/dist/"))
                return;

            CurrentHttpApplication.Response.Cache.SetValidUntilExpires(false);
            CurrentHttpApplication.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            CurrentHttpApplication.Response.Cache.SetNoStore();
            CurrentHttpApplication.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            CurrentHttpApplication.Response.Cache.AppendCacheExtension("max-age=0");
        }

        /// <summary>
        /// Ustawia nagłówek odpowiedzi Content-Security-Policy, który definiuje jakie dane są dozwolone do pobrania.
        /// </summary>
        public virtual void CustomCspResponseHeaders()
        {
            // Headers.Add appends, so a second CSP header added by a project is sent as well, and
            // browsers enforce every policy received.
            CurrentHttpApplication.Response.Headers.Add("Content-Security-Policy",
                $"default-src 'self'; " +
                $"frame-ancestors 'self'; " +
                $"form-action 'self'; " +
                $"object-src 'none'; " +
                $"base-uri 'none'; " +
                $"font-src 'self' data:; " +
                $"img-src 'self' data:; " +
                $"script-src 'self' 'unsafe-inline' 'unsafe-eval'; " +
                $"style-src 'self' 'unsafe-inline'");
        }

        /// <summary>
        /// Sprawdza czy w plikach web.config nie zdefiniowane są te same parametry.
        /// </summary>
        protected void CheckDoubledConfigLines(string configLine)
        {
            // Searches subfolders too, for example Views, and throws on the first file that
            // matches.
            foreach (string file in Directory.GetFiles(HttpRuntime.AppDomainAppPath, "Web.config", SearchOption.AllDirectories))
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    if (sr.ReadToEnd().Contains(configLine))
                    {
                        throw new Exception("Błędna linia konfiguracyjna " + configLine + " w pliku " + file + ".");
                    }
                }
            }
        }

        protected virtual bool IsUserRequest(HttpRequest a_request) => true;
    }
}
