using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc.Security;
using RentaRel.archITekt.Core.Composition;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.CrossSiteUserMessage;
using RentaRel.BusinessPlatform.Common.Web.Breadcrumbs;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Logging;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.Common.Web.UserSettings;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Controls.Application;
using RentaRel.BusinessPlatform.Web.Controls.Common;
using RentaRel.BusinessPlatform.Web.Controls.Diagnostic;
using RentaRel.BusinessPlatform.Web.Controls.ErrorInformer;
using RentaRel.BusinessPlatform.Web.Controls.Security;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.UserManagement;
using RentaRel.BusinessPlatform.Web.Configuration;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Menu.Web.Public;
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Web.Controls
{
    /// <summary>
    /// Bazowa strona aplikacji BPF - dziedziczyć powinna z niej każda strona
    /// zobrazująca element aplikacji
    /// </summary>
    public class VbpBasePage : BasePage, IVbpBasePage, ICustomQueryStringPage, IAdditionalErrorInformation
    {
        /// <summary>
        /// Konfiguracja ustawień związanych z bezpieczeństwem.
        /// </summary>
        protected static ISecurityWebConfiguration SecutityConfig = ObjectBuilder.GetInstance<ISecurityWebConfiguration>();
        /// <summary>
        /// Kontrolka bezpieczeństwa
        /// </summary>
        protected VBPSecurityControl Security;

        /// <summary>
        /// Reprezentacja query stringa jako kolekcja NameValue.
        /// </summary>
        private NameValueCollection _queryString;
        private IReadOnlyList<HtmlControl> _masterControls;
        private HtmlHead _masterHead;
        private HtmlGenericControl _masterBody;
        /// <summary>
        /// Looked up once per page instance by name through reflection, so renaming or changing the
        /// parameters of TryGetNavigationParamsFromQS makes this null and GetNavigationParamsFromQS
        /// then fails.
        /// </summary>
        private readonly MethodInfo _mi = typeof(VbpBasePage).GetMethod("TryGetNavigationParamsFromQS", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private HtmlForm _masterForm;

        /// <summary>
        /// Path of the language script; RegisterWebPackFiles builds the same path as literal text
        /// rather than using this constant.
        /// </summary>
        public const string LanguageResource = "resources/language";

        /// <summary>
        /// If page is simple page represents e.g. navigation html
        /// </summary>
        protected virtual bool SimplePage => false;

        /// <summary>
        /// A value that shows if localization should be enabled for that page 
        /// (see <see cref="SimplePage"/> description as well for more information
        /// how to localize pages).
        /// </summary>
        public virtual bool LocalizationEnabled => true;

        /// <summary>
        /// A value that determines if logger should be enabled 
        /// </summary>
        public virtual bool WebLoggerEnabled => true;

        /// <summary>
        /// Znacznik otwarcia strony w trybie popup'u
        /// </summary>
        public PopupKind PopupKind { get; private set; }

        /// <summary>
        /// Kontrole strony master
        /// </summary>
        public IReadOnlyList<HtmlControl> MasterControls => _masterControls ?? (_masterControls = Master?.Master?.Controls.OfType<HtmlControl>().ToList());


        /// <summary>
        /// Pole komunikatów
        /// </summary>
        public UserMessagesControl UserMessages => UserMessagesControl;
        /// <summary>
        /// Kontrolka head na stronie master
        /// </summary>
        public HtmlHead MasterHead => _masterHead ?? (_masterHead = (HtmlHead)MasterControls?.SingleOrDefault(x => x.TagName == "head"));

        /// <summary>
        /// Kontrolka body na stronie master
        /// </summary>
        public HtmlGenericControl MasterBody => _masterBody ?? (_masterBody = (HtmlGenericControl)MasterControls?.SingleOrDefault(x => x.TagName == "body"));

        /// <summary>
        /// Form contorols on master page
        /// </summary>
        public HtmlForm MasterForm => _masterForm ?? (_masterForm = (HtmlForm)Master?.FindControl("MasterForm"));


        /// <summary>
        /// Obiekt zawierający infomację na temat aktualnej nawigacji na stronie
        /// </summary>
        public EventArgNavigation CurrentNavigationData { get; set; }

        /// <summary>
        /// Breadcrumbs are set up only outside simple mode, and popup CSS classes are added just
        /// before output so earlier stages cannot overwrite them.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!IsSimpleMode())
            {
                Page.Breadcrumbs().SetupBreadcrumbs();
            }

            // jeśli strona jest otwierana w popup, wtedy nie powinien być element typu mały/duży/pionowy
            var bodyAttribute = this.MasterBody?.Attributes["class"];

            // Relies on enum order: only kinds greater than Window count as popups, and the
            // contains check keeps "popup-window" from being added twice.
            if (this.MasterBody != null && this.PopupKind > PopupKind.Window)
            {
                if (bodyAttribute?.Contains("popup-window") != true)
                    this.MasterBody.Attributes["class"] += " popup-window";
            }

            // Unlike "popup-window", this class is appended without a duplicate check.
            if (PopupKind == PopupKind.InPanel && this.MasterBody != null)
            {
                this.MasterBody.Attributes["class"] += " popup-inPanel";
            }

            base.Render(writer);
        }

        protected Exception GetLastServerException()
        {
            return Context.Server.GetStoredOrLastError();
        }

        public virtual System.Guid NavigationElementId
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Określa, czy strona jest generowana asynchronicznie
        /// </summary>
        public bool IsAsynchronous { get; set; }

        /// <summary>
        /// Bieżący język aplikacji
        /// </summary>
        public Language CurrentLanguage
        {
            get
            {
                // standardowo używamy danych z IAppLocalContext
                var language = ObjectBuilder.GetInstance<IApplicationLocalizationContext>().CurrentLanguage;
                // The localization context can return null, for example on the login page before
                // cookies are set, so the language cookie is tried next; the result may still be
                // null.
                if (language == null)
                {
                    // takie zachowanie może wystąpić podczas wyświetlenia strony logowania  - cookies wtedy nie są ustawione...
                    var cookieLanguage = HttpContext.Current.Request.Cookies["rentarel.arch.web.user_language"];
                    if (cookieLanguage != null && !string.IsNullOrEmpty(cookieLanguage.Value))
                    {
                        language = Language.GetLanguage(cookieLanguage.Value);
                    }
                }
                return language;
            }
        }

        public AppProperties AppProperties => AppProperties.Instance;

        /// <summary>
        /// Determines whether this page is on design mode (true) or not (false)
        /// </summary>
        public bool IsDesignMode
        {
            get
            {
                // A missing session entry counts as not in design mode; a stored value that is not
                // a bool makes the cast throw.
                return (bool)(Session["DESIGN_MODE"] ?? false);
            }
        }
 
        /// <summary>
        /// Detects if page is opened is preview mode
        /// </summary>
        public bool IsPreviewMode => QueryString["Width"] == "Fixed";
 

        /// <summary>
        /// Sprawdza czy strona ma być odświeżoną - metoda dostarczona tylko na potrzeby kompatybilności.
        /// Może wystąpić gdy sprawdzane są elementy we frame'ach. Na razie nie ma takich sytualcji TDU.
        /// </summary>
        public bool PageRefreshDetected => false;

        /// <summary>
        /// Each read asks the user manager again, so IsUserLoggedIn makes a fresh lookup every
        /// time.
        /// </summary>
        public IUserInfo UserInfo => ObjectBuilder.GetInstance<IUserManager>().GetCurrentUserInfo();
        public bool IsUserLoggedIn => UserInfo != null;

        /// <summary>
        /// Zwraca odszyfrowane parametry adresu strony
        /// </summary>
        /// <returns>Parametry adresu strony</returns>
        public virtual NameValueCollection QueryString => _queryString ?? (_queryString = UrlEncryptor.DecryptQueryString(Request.Url.PathAndQuery));

        #region Protected methods
        /// <summary>
        /// Only the UI culture is changed; the thread's formatting culture keeps whatever the base
        /// class set. It runs again at the end of OnPreInit, after user and maintenance checks.
        /// </summary>
        protected override void InitializeCulture()
        {
            base.InitializeCulture();

            var language = ObjectBuilder.GetInstance<IApplicationLocalizationContext>().CurrentLanguage;
            if (language != null)
            {
                // A specific culture is built from the two-letter code, so "pl" becomes a full
                // regional culture.
                var culture = CultureInfo.CreateSpecificCulture(language.TwoLetterIsoLanguageName);

                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }


        /// <summary>
        /// Order matters: popup kind must be known before DetermineMasterPage reads it, and the
        /// master page file can only be set during PreInit.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            SetPopupKind();
            DetermineMasterPage();
            GetClientInfo = false;

            // czy strona nie powinna być dostępna dla niezalogowanego użytkownika
            if (!(this is IDontCheckUser) && !IsUserLoggedIn)
            {
                // Pages marked IDontCheckUser skip this; all other pages send anonymous users to
                // login together with the decrypted URL they asked for.
                RedirectToLoginPage();
            }

            if (this.AppProperties.Maintenance)
            {
                MaintananceInfoNavigationData maintananceInfoNavigation;
                // The check that the query string already parses as maintenance-info navigation
                // stops the maintenance page from redirecting to itself endlessly.
                if (!NavigationManager.TryParseQueryString(out maintananceInfoNavigation))
                {
                    NavigationManager.RedirectToElement(new MaintananceInfoNavigationData(), this.Context, false);
                }
            }

            base.OnPreInit(e);

            InitializeCulture();
        }

        ///<summary>
        ///Metoda sprawdza, czy dostępna kontrolka pola komunikatów musi mieć wysługujący kod dla wyświetlania komunikatów.
        ///</summary>
        private void ShouldContainsControlUserMessages()
        {
            //Jeśli istnieje coś takiego w QueryStringu oraz jest ustawione otwarcie okna w samym elemencie 
            //(to są stare funkcje, nie używane, tylko dla kompatybilności).
            //To wtedy to pole komunikatów będzie miało włączony bezpośremdnie jego kod do wyświetlania komunikatów (alerty i console)!!!
            if (!this.Page.IsQueryStringKeyPresent("Async") || !this.Page.IsQueryStringKeyPresent("OpenType")) return;
            // Runs only when both Async and OpenType keys are present; only a ModalDialog open
            // type turns off the message control's own box.
            var openType = this.Page.GetFormOpenTypeFromQueryString("OpenType");
            if (openType != FormOpenType.ModalDialog) return;
            UserMessagesControl.RenderMessageOnOwnBox = false;
        }

        /// <summary>
        /// Set master page by checking some aspx/query params
        /// </summary>
        private void DetermineMasterPage()
        {
            // resolve raw url for case when we are on error page now (check if pages/errorpage is included in current url - if not take raw url, otherwise original rawurl)
            var rawUrl = Request.CurrentExecutionFilePath.IndexOf("/Pages/ErrorPage.aspx") < 0 ? UrlEncryptor.DecryptUrl(Request.RawUrl) : Request.RawUrl;
            // register client side variable with popup kind
            if (this.SimplePage || rawUrl.IndexOf("SpMode", StringComparison.OrdinalIgnoreCase) > -1 || PopupKind != PopupKind.None || this.Page?.Request.QueryString["SpMode"] != null)
            {
                // Simple pages, SpMode requests and popups use the master page without a header;
                // the popup kind goes into hidden field "PK" so postbacks can read it back.
                this.MasterPageFile = "~/MasterPages/WithoutHeader.Master";
                Page.ClientScript.RegisterHiddenField("PK", ((int)PopupKind).ToString());
            }
        }

        private void RedirectToLoginPage()
        {
            NavigationManager.RedirectToElement(new LoginHandlerNavigationData { RedirectTo = UrlEncryptor.DecryptUrl(Context.Request.RawUrl) }, Context, false);
        }

        protected virtual void RegisterSomeControls()
        {
            if (!IsSimpleMode())
            {
                // Automatic logout monitoring is skipped in simple mode.
                UserAutomaticLogoutManager.StartLogoutMonitoring(this);
            }

            if (DiagnosticControl.IsDiagnosticMode())
            {
                Form.Controls.Add(new DiagnosticControl());
            }
        }

        /// <summary>
        /// Executed when init event is triggered...
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            if (!IsSimpleMode())
            {
                ApplyUserSettings();                
            }

            RegisterSomeControls();

            // jeśli logowanie dostępne na stronie, to logujemy
            if (WebLoggerEnabled)
                Controls.Add(new Common.WebLogger());

            if (LocalizationEnabled)
                Controls.Add(new WebLocalization());

            base.OnInit(e);
        }

        /// <summary>
        /// Executed when load event is triggered
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            //Odczytujemy kontrolkę bezpieczeńśtwa
            if (this.Security == null)
            {
                // The security control is searched depth-first over the whole control tree, and
                // only when no subclass has already set it.
                this.Security = FindControl<VBPSecurityControl>(this);
            }

            // check if we should execute OnLoad of current page class (depends on configuration).
            if (SecutityConfig.VerifyPageRights == ContextBoolean.Never ||
                SecutityConfig.VerifyPageRights == ContextBoolean.OnlyDesigner && IsDesignMode)
            {
                // When configuration turns off page-rights checks (never, or only in design mode
                // while design mode is on), the base load runs and the rights test is skipped.
                base.OnLoad(e);
                return;
            }


            // Pages marked IDontCheckUser or IDontCheckRights skip the rights check; the session
            // may be dropped before redirecting to the no-access page.
            if (!(this is IDontCheckUser) && !(this is IDontCheckRights) && !HasPageAccess())
            {
                if (SecutityConfig.SessionAbandonAfterAccessViolation == ContextBoolean.Always ||
                    SecutityConfig.SessionAbandonAfterAccessViolation == ContextBoolean.OnlyDesigner && IsDesignMode)
                {
                    Session.Abandon();
                }

                NavigationManager.RedirectToElement(new RightUnavailableNavigationData(), Context, false);
            }
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs before the base PreRender so the message control's rendering mode is set before
            // children render.
            this.ShouldContainsControlUserMessages();
            CrossSiteUserMessage.DisplayMessages();
            if (this.Header != null)
            {
                Title = AppProperties.Instance.AppName;
            }
            base.OnPreRender(e);
            // czy nie jest to asynchroniczne żądanie?
            if (!IsAsynchronous)
            {
                RegisterJsResources();
            }

            if(!IsSimpleMode())
            {
                RegisterAdditionalScripts();
            }
        }

        protected override void OnError(System.EventArgs e)
        {
            // Gathers error context from every control that implements
            // IAdditionalErrorInformation, the page included. A key appearing in two controls
            // makes ToDictionary throw.
            var controls = ControlUtility.FindControls<IAdditionalErrorInformation>(this);
            var errorCtx = new Dictionary<string, string>();
            errorCtx = controls.Aggregate(errorCtx, (current, control) =>
                        current.Concat(control.GetErrorContext()).ToDictionary(x => x.Key, x => x.Value));
            ExceptionContextManager.StoreExceptionContext(errorCtx);
        }

        /// <summary>
        /// Dodanie META tagów dla zaawansowanych i nowych przeglądarek. Jak nie dziala, to tu trzeba szukać w inspektorze headerów, czy cos nie dziala (IE7).
        /// </summary>
        public override void RegisterMetaTag()
        {
            var headerControls = Web2Utility.GetHeaderControls(this);
            if (headerControls != null)
            {
                var tags =
                        "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">" +
                        "<meta http-equiv=\"Pragma\" content=\"no-cache\" />\n" +   // cache should be refreshed...
                        "<meta http-equiv=\"Expires\" content=\"-1\" />\n" +        // cache should be refreshed...
                        "<meta http-equiv=\"CACHE-CONTROL\" content=\"NO-CACHE\" />\n" +     // cache should be refreshed...
                        "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />\n";

                // Inserted at index 0 so the compatibility and charset meta tags come before any
                // other header content.
                headerControls.AddAt(0, new LiteralControl(tags));
            }
        }

        public static string ResourcesVersion =>
            typeof(ArchitektMode).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version
                .Replace(".", "") ?? "0000";
        public override void RegisterWebPackFiles()
        {
            var headerControls = Web2Utility.GetHeaderControls(this);
            if (headerControls == null)
            {
                return;
            }

            var applicationPath = Page.ResolveUrl("~");
            var baseDir = Server.MapPath("~/dist/");

            // Vendor styles and scripts load first, then the language resources for the current UI
            // culture, then the application bundle, which depends on both.
            var literal = "<link href=\"" + applicationPath
                                          + "dist/" + ResourcesVersion + "/vendors.css\" rel=\"stylesheet\">"
                        + "<script src=\"" + applicationPath + "dist/" + ResourcesVersion + "/vendors.js\"></script>"
                        + "<script src=\"" + applicationPath + "resources/language?v=" + ResourcesVersion + "&language=" +
                                                              Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + "\"></script>"
                        + "<script src=\"" + applicationPath + "dist/" + ResourcesVersion + "/rentarel-bundle.js\"></script>";

            headerControls.Add(new LiteralControl(literal));
        }

        #endregion

        #region Private methods

        private void ApplyUserSettings()
        {
            var userSettings = ObjectBuilder.GetInstance<UserSettings>();

            // Font size defaults to 13 when the user has no saved setting.
            int fontSize = userSettings.GetData<int>("FontSize", 13);
            JsArgumentsHelper.AddSimpleJs(Page, $"UserSettings.Init('{Page.Request.ApplicationPath}', {fontSize});");
        }

        private void SetPopupKind()
        {
            // determine popupKind 
            string strPopupKind = (_queryString ?? (_queryString = UrlEncryptor.DecryptQueryString(HttpContext.Current.Request.Url.PathAndQuery))).Get("PK") ?? (Page.IsPostBack ? Page.Request.Form["PK"] : null);
            if (strPopupKind != null)
            {
                int res;
                // Values that are not numbers are ignored and PopupKind stays None; any number is
                // cast without checking that it names a defined member.
                if (int.TryParse(strPopupKind, out res))
                    PopupKind = (PopupKind)res;
            }
        }

        private void RegisterAdditionalScripts()
        {
            var config = ObjectBuilder.GetInstance<IWebControlBehavioursConfig>();
            // A null or zero disable time leaves the button-disable script out.
            if (config.ButtonsDisableTime.HasValue && config.ButtonsDisableTime > 0)
            {
                JsArgumentsHelper.AddSimpleJs(Page, $"VBPAS.Init('{config.ButtonsDisableTime.Value}');");
            }
        }

        private bool IsSimpleMode()
        {
            // True only when the SpMode key is present and its value parses as true.
            return Page.IsQueryStringKeyPresent("SpMode") && PageHelper.GetBoolFromQueryString("SpMode");
        }

        protected virtual void RegisterJsResources()
        {

        }

        protected virtual void SetAutomaticLogoutOnPage()
        {
            
        }

        protected virtual bool HasPageAccess()
        {
            var specialWebAccess = ObjectBuilder.GetInstance<ISpecialPagesAccess>();
            var result = specialWebAccess.CheckAccess(Request.AppRelativeCurrentExecutionFilePath); 
            return result;
        }

        /// <summary>
        /// Depth-first, pre-order search returning the first match, or null when none is found.
        /// </summary>
        public static T FindControl<T>(Control control) where T : class
        {
            foreach (Control child in control.Controls)
            {
                if (child is T)
                    return child as T;

                object res = FindControl<T>(child);
                if (res is T)
                    return (T)res;
            }
            return null;
        }

        /// <summary>
        /// List order sets the priority: the first type that parses from the query string wins, and
        /// welcome navigation is the fallback.
        /// </summary>
        protected EventArgNavigation GetNavigationParamsFromQS(System.Collections.Generic.List<Type> a_availableNavigationParams)
        {
            foreach (var availableNavigationParam in a_availableNavigationParams)
            {
                MethodInfo generic = _mi.MakeGenericMethod(availableNavigationParam);
                var methodResult = generic.Invoke(this, null);
                if (methodResult != null)
                {
                    return (EventArgNavigation)methodResult;
                }
            }

            return new WelcomeNavigationData();
        }

        private T TryGetNavigationParamsFromQS<T>() where T : EventArgNavigation
        {
            T navigationResult;
            return NavigationManager.TryParseQueryString(out navigationResult) ? navigationResult : null;
        }

        public virtual System.Collections.Generic.Dictionary<string, string> GetErrorContext()
        {
            var result = new Dictionary<string, string>();
            var userInfo = ObjectBuilder.GetInstance<IUserManager>().GetCurrentUserInfo();
            if (userInfo != null)
            {
                result.Add(Resources.Lang.Web.Uzytkownik, userInfo.Login);
            }
            // A failure while building context data is logged and the user entry is still
            // returned, so error handling keeps going.
            try
            {
                result.Add(Resources.Lang.Web.DaneKontekstowe, new WebContextDataRenderer().GenerateContextDataString(Context));
            }
            catch (ArgumentException ae)
            {
                Logger.LogError(Resources.Lang.Web.Blad, ae);
            }

            return result;
        }

        #endregion
    }
}
