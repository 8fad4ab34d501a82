/*
 * ASP.NET application class for the Web platform element. Configuration runs once in the static
 * constructor, components start in Application_Start and are torn down in Application_End. Each
 * request gets a rewritten base URL and no-cache headers, except for listed paths. On an unhandled
 * error, request-validation failures have the offending form field stripped and the page
 * re-executed. Any other error is logged as fatal with a new id and leads to a rights or error
 * page. Each new session triggers a license check, and each ending session has its temp files
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.Web;
using RentaRel.BusinessPlatform.Rights;
using RentaRel.BusinessPlatform.Web.Controls.Diagnostic;
using RentaRel.BusinessPlatform.Web.Controls.ErrorInformer;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.BusinessPlatform.Web.UserManagement;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Data;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Extensions;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Web;
using NavigationManager = RentaRel.BusinessPlatform.Common.Navigation.NavigationManager;

// ReSharper disable IdentifierTypo
namespace RentaRel.BusinessPlatform.Web.Controls
{
	public class VbpHttpApplication : ProjectSpecifiedHttpApplication
	{
		/// <summary>
		/// Path prefixes, relative to the application root without "~/", whose responses keep their
		/// own cache headers.
		/// </summary>
		private static readonly IReadOnlyCollection<string> CustomCacheControl = new[]
		{
			"resources/language"
		};

		const string ZMQSOCKETEXCEPTION_ADDRESS_IN_USE = "ZmqSocketException - Address in use";

		/// <summary>
		/// Runs once per AppDomain before any instance is created, so Web-element configuration and
		/// services exist before Application_Start initializes components.
		/// </summary>
		static VbpHttpApplication()
		{
			ApplicationConfigurator.Initialize().Configure(PlatformElementType.Web.ToString());
			ApplicationServicesManager.Configure(PlatformElementType.Web.ToString());
		}

		public override void Application_Start(object sender, EventArgs e)
		{
			ApplicationComponentManager.InitializeComponents(PlatformElementType.Web.ToString());
			RegisterDiagnosticInfoBuildersIfNeeded();
		}

		/// <summary>
		/// Form, list and workflow diagnostic builders are registered only when the security
		/// configuration asks for detailed errors; with no configuration instance, nothing is
		/// registered.
		/// </summary>
		private static void RegisterDiagnosticInfoBuildersIfNeeded()
		{
			var securityConfiguration = ObjectBuilder.GetInstance<RentaRel.BusinessPlatform.Common.Web.Security.ISecurityWebConfiguration>();
			if (securityConfiguration != null && securityConfiguration.ErrorLevel == RentaRel.BusinessPlatform.Common.Web.Security.ErrorLevel.Detailed)
			{
				ObjectBuilder.RegisterType<IDiagnosticInfoBuilder<FormNavigationData>, FormDiagnosticInfoBuilder>(Scope.PerDependency);
				ObjectBuilder.RegisterType<IDiagnosticInfoBuilder<ListNavigationData>, ListDiagnosticInfoBuilder>(Scope.PerDependency);
				ObjectBuilder.RegisterType<IDiagnosticInfoBuilder<RentaRel.BusinessPlatform.Workflow.Navigation.WorkflowNavigationData>, WorkflowDiagnosticInfoBuilder>(Scope.PerDependency);
			}
		}

		private void CheckLicense()
		{
			var license = new RentaRel.archITekt.Core.License.Architekt.ArchitektLicense(RentaRel.archITekt.Core.License.Architekt.ArchitektComponents.Web);
			license.EnsureCanStart();
		}

		public override void CheckConfigFiles()
		{
		}

		public override void CustomCacheResponseHeaders()
		{
			// Strips the leading "~/", e.g. "~/resources/language/en.js" becomes
			// "resources/language/en.js", which passes the case-sensitive prefix check below.
			var requestPath = CurrentHttpApplication.Request.AppRelativeCurrentExecutionFilePath.Substring("~/".Length);
			// Matching is by entry prefix: a request under "resources/language" keeps its own
			// caching headers.
			if (CustomCacheControl.Any(path => requestPath.StartsWith(path)))
			{
				return;
			}

			// Every other response is marked as not storable and must always be revalidated, with
			// max-age=0 appended.
			CurrentHttpApplication.Response.Cache.SetValidUntilExpires(false);
			CurrentHttpApplication.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
			CurrentHttpApplication.Response.Cache.SetNoStore();
			CurrentHttpApplication.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			CurrentHttpApplication.Response.Cache.AppendCacheExtension("max-age=0");
		}


		// Code that runs on application shutdown
		public override void Application_End(object sender, EventArgs e)
		{
			// Shutdown reverses startup: the log is flushed first, then components are torn down
			// before configuration is cleaned up.
			Logger.Flush();
			ApplicationComponentManager.TearDownComponents();
			ApplicationConfigurator.CleanUp();
		}

		public override void Application_PreSendRequestHeaders()
		{

		}

		// ReSharper disable once InconsistentNaming
		public override void Application_Error(object sender, EventArgs e)
		{
			// Get last error from the server
			var exc = CurrentHttpApplication.Server.GetLastError();
			//check if we have something to handle
			if (CustomExceptionHandling())
			{
				return;
			}
			// Request-validation failures are recovered from instead of reported: the error is
			// cleared, the offending field is dropped from the form, and the same page is
			// re-executed.
			if (exc is HttpRequestValidationException || exc.InnerException is HttpRequestValidationException)
			{
				CurrentHttpApplication.Server.ClearError();
				using (RequestWrapper rw = RequestHelper.GetReadWriteRequestWrapper(CurrentHttpApplication.Request, false))
				{
					// Takes the field name from the end of the message. For a message ending in
					// (ctl00$Main$Txt="<b>"). the ctl group is ctl00$Main$Txt, which becomes
					// ctl00_Main_Txt below. Since ctl cannot contain '(' or '=', the match begins
					// after the last '(' before the field.
					var match = Regex.Match(exc.Message, @"(?<ctl>[^=(]+)=""(?<val>.+)""\)\.$");
					if (match.Success)
					{
						var controlId = match.Groups["ctl"].Value;
						rw.Request.Form.Remove(controlId);
						var page = (CurrentHttpApplication.Context.Handler ?? CurrentHttpApplication.Context.CurrentHandler) as Page;
						if (page != null)
						{
							var idString = controlId.Replace(":", "_").Replace("$", "_").Trim();
							var simpleText = "Field \"{id}\" contains potential dangerous HTML tags. Please add space after each \"<\" character.";
							// Browser-side lookup: finds the key in the page's IDs object whose
							// value equals the client id, and puts that key in place of {id} in
							// the message.
							var displayText = "Object.getOwnPropertyNames(IDs).map(function(x) { return { name: x, value: IDs[x]} }).filter(function(x) { return x.value == '" + HttpUtility.JavaScriptStringEncode(idString) + "' })[0].name";
							JsArgumentsHelper.AddTransferSimpleScripts(page, "InvalidCharacter", "Message.AddMessage('E', '" + simpleText + "'.replace('{id}', " + displayText + "))");
						}
					}
					else
					{
						// When no field can be identified, the whole form is discarded and a
						// generic warning is shown instead.
						BusinessPlatform.Common.Web.CrossSiteUserMessage.CrossSiteUserMessage.ShowWarning("Invalid http request");
						rw.Request.Form.Clear();
					}
					// Removing the postback target and argument keeps the re-executed page from
					// raising the original postback event again.
					rw.Request.Form.Remove("__EVENTARGUMENT");
					rw.Request.Form.Remove("__EVENTTARGET");
				}
				Logger.LogWarning("[HttpRequestValidationException]", new WebException(RentaRel.BusinessPlatform.Web.Resources.Lang.Web.WystapilNieobsluzonyWyjatekWAplikacji, exc));
				// preserveForm is true, so the transferred execution runs with the cleaned form
				// collection.
				CurrentHttpApplication.Server.Transfer(CurrentHttpApplication.Request.Url.AbsolutePath, true);
			}
			else
			{
				// Any other error gets a fresh id that links the fatal log entry to the id stored
				// through ExceptionContextManager. Without a session, only the log entry is
				// written here.
				Guid unHandledExceptionId = Guid.NewGuid();
				Logger.LogFatal($"[ExceptionId:{unHandledExceptionId}]", new WebException(RentaRel.BusinessPlatform.Web.Resources.Lang.Web.WystapilNieobsluzonyWyjatekWAplikacji, exc));
				var httpSession = HttpContext.Current?.Session;
				if (httpSession != null)
				{
					ExceptionContextManager.StoreExceptionId(unHandledExceptionId);
					var securityConfiguration = ObjectBuilder.GetInstance<RentaRel.BusinessPlatform.Common.Web.Security.ISecurityWebConfiguration>();
					// Analyze abandons the session only outside design mode; a missing DESIGN_MODE
					// entry means outside design mode.
					if (securityConfiguration.SessionAbandonAfterException == RentaRel.BusinessPlatform.Common.Web.Security.ContextBoolean.True
						|| securityConfiguration.SessionAbandonAfterException == BusinessPlatform.Common.Web.Security.ContextBoolean.Analyze && !(bool)(CurrentHttpApplication.Session["DESIGN_MODE"] ?? false))
					{
						CurrentHttpApplication.Session.Abandon();
					}
					// Unauthorized access goes to the rights-unavailable page by redirect rather
					// than transfer, and the error page is skipped.
					if (IsUnauthorizedAccess(exc))
					{
						return;
					}
					RedirectToErrorPageIfClientStillConected();
				}
			}
		}

		public override void Session_Start(object sender, EventArgs e)
		{
			// Each new session runs the license check for the Web component.
			CheckLicense();
		}

		public override void Session_End(object sender, EventArgs e)
		{
			// Code that runs when a session ends. 
			// Note: The Session_End event is raised only when the sessionstate mode
			// is set to InProc in the Web.config file. If session mode is set to StateServer 
			// or SQLServer, the event is not raised.
			using (RentaRel.Framework.Data.SimpleDataContextManager.ContinueScoped())
			{
				// The temp-file cleanup, keyed by the ending session's id, runs inside a continued
				// data-context scope before the session contents are cleared.
				ObjectBuilder.GetInstance<TempFile>().ClearSession(CurrentHttpApplication.Session.SessionID);
			}
			CurrentHttpApplication.Session.Clear();
		}

		public override void Application_BeginRequest(Object sender, EventArgs e)
		{
			var baseUrl = RentaRel.BusinessPlatform.Common.Web.ApplicationInfo.GetBaseUrl(HttpContext.Current);
			if (EnvNode.Default.CurrentData.HostName != null)
			{
				baseUrl = baseUrl.Replace("localhost", EnvNode.Default.CurrentData.HostName);
			}
			EnvNode.Default.PassiveUri = baseUrl;
			// On a 301 response with a non-empty MenuId query value, the whole query string is
			// added as return-URL parameters.
			if (HttpContext.Current.Response.StatusCode == 301)
			{
				var value = HttpContext.Current.Request.QueryString["MenuId"];
				if (value != null && !string.IsNullOrEmpty(value))
				{
					HttpContext.Current.AddReturnUrlParameters(HttpContext.Current.Request.QueryString);

				}
			}
		}

		protected override bool IsUserRequest(HttpRequest request)
		{
			return UserAutomaticLogoutManager.IsUserRequest(request);
		}

		/// <summary>
		/// Checks whether is unauthorized access.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <returns></returns>
		private bool IsUnauthorizedAccess(Exception exception)
		{
			// Only the exception itself and its direct inner exception are checked.
			if ((exception as UnauthorizedAccessException ?? exception.InnerException as UnauthorizedAccessException) != null)
			{
				ClearAllAndNavigateTo<RightUnavailableNavigationData>(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Redirects to error page if client still conected.
		/// </summary>
		protected void RedirectToErrorPageIfClientStillConected()
		{
			// Skipped when the client has disconnected, or when the failing request is the error
			// page itself, so an error there does not navigate back to the same page.
			if (HttpContext.Current.Response.IsClientConnected && !CurrentHttpApplication.Request.CurrentExecutionFilePath.Contains("/Pages/ErrorPage.aspx"))
			{
				ClearAllAndNavigateTo<RentaRel.BusinessPlatform.Common.Navigation.Data.ErrorPageNavigationData>(true);
			}
		}

		/// <summary>
		/// Buffered headers and content, plus the page's collected JS data, are dropped so the
		/// failed response's output is not sent. The last error is stored before RedirectToElement
		/// runs with the given transfer flag.
		/// </summary>
		private void ClearAllAndNavigateTo<T>(bool transfer) where T : EventArgNavigation, new()
		{
			CurrentHttpApplication.Response.ClearHeaders();
			CurrentHttpApplication.Response.ClearContent();
			if ((CurrentHttpApplication.Context.Handler ?? CurrentHttpApplication.Context.CurrentHandler) is Page currentPage)
			{
				currentPage.CleanJsData();
			}
			CurrentHttpApplication.Server.StoreLastError();
			NavigationManager.RedirectToElement(new T(), CurrentHttpApplication.Context, transfer);
		}
	}
}
