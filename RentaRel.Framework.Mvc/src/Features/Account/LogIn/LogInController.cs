/*
 * Handles sign-in in three ways: a username and password form post, a JSON Api action, and Windows
 * integrated SSO, with an ADFS challenge taking over the GET form when enabled. The form post and
 * Api share TryLogin. It replaces the session ID, authenticates through the OWIN sign-in manager,
 * writes the audit log, abandons the session on failure and flags common passwords. Every success
 * path goes through UserAuthenticationLogSuccess, which gathers the user's roles by role provider
 * and registers the session. The identity managers and the authentication manager are resolved
 * from the OWIN context on first use and cached per controller instance.
 */
namespace RentaRel.Framework.Mvc.Features.Account.LogIn
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;
    using Microsoft.AspNet.Identity;
    using Microsoft.AspNet.Identity.Owin;
    using Microsoft.Owin.Security;
    using RentaRel.Framework.Authorization.Providers.Base;
    using RentaRel.Framework.Mvc.Common.Log;
    using RentaRel.Framework.Mvc.Extensions;
    using RentaRel.Framework.Mvc.Features.Account.LogIn.ViewModels;
    using RentaRel.Framework.Mvc.Features.Home;
    using RentaRel.Framework.Mvc.Features.SpecialPages.Forbidden;
    using RentaRel.Framework.Mvc.Features.SpecialPages.Forbidden.Models;
    using RentaRel.Framework.Mvc.Filters.Attributes;
    using RentaRel.Framework.Mvc.Helpers;
    using OperationsSummary = RentaRel.Framework.Mvc.Helpers.OperationsSummary;
    using RentaRel.Framework.Mvc.Localization;
    using MvcCodeRouting.Web.Mvc;
    using RentaRel.Framework.Log;
    using RentaRel.Framework.Mvc.HttpHandlers;
    using RentaRel.Framework.Mvc.Security;

    public class LogInController : MvcController
    {
        #region protected properties

        private SignInManager<BaseIdentityUser, string> m_signInManager;
        private UserManager<BaseIdentityUser> m_userManager;
        private RoleManager<BaseIdentityRole> m_roleManager;

        // ReSharper disable once MemberCanBePrivate.Global
        public SignInManager<BaseIdentityUser, string> SignInManager
        {
            get
            {
                return m_signInManager ?? (m_signInManager = OwinContext.Get<SignInManager<BaseIdentityUser, string>>());
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public UserManager<BaseIdentityUser, string> UserManager
        {
            get
            {
                return m_userManager ?? (m_userManager = OwinContext.Get<UserManager<BaseIdentityUser>>());
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public RoleManager<BaseIdentityRole, string> RoleManager
        {
            get
            {
                return m_roleManager ?? (m_roleManager = OwinContext.Get<RoleManager<BaseIdentityRole>>());
            }
        }

        #endregion protected properties

        #region Login normal

        [DefaultAction]
        [AllowAnonymous]
        [HttpGet]
        [NoValidateAntiForgeryToken]
        public ActionResult LogIn(string redirectTo, string returnUrl)
        {
            // When both are supplied, redirectTo wins over returnUrl.
            string urlRequested = redirectTo ?? returnUrl;

            UrlEncryptor.VerifyUrl(Request.RawUrl);

            // A signed-in user who reaches the login page with a target URL gets the Forbidden
            // page naming that URL; with no target, they get the home page.
            if (User.Identity.IsAuthenticated)
            {
                return !string.IsNullOrEmpty(urlRequested)
                    ? RedirectToAction<ForbiddenController>(c => c.Forbidden(new ForbiddenViewModel {RestrictedUrl = urlRequested}))
                    : RedirectToAction<HomeController>(c => c.Index());
            }

            // The session is dropped before the form is shown, so a new anonymous login does not
            // carry earlier session state.
            SessionHelper.AbandonSession(HttpContext);

            // With ADFS on, the form is never rendered: the "Federation" challenge together with
            // an EmptyResult lets the OWIN middleware write the response.
            if (AdfsHelper.IsEnabled)
            {
                AuthenticationManager.Challenge("Federation");
                return new EmptyResult();
            }

            // EncodeParams keeps the whole raw URL only when a "params" query value is present,
            // and is otherwise empty; RedirectToApp decrypts it after a successful login.
            return View(new LogInViewModel {RedirectTo = urlRequested,EncodeParams = Request.QueryString["params"]!=null?Request.RawUrl:"" });
        }

        /// <summary>
        /// The public outcome, serialised by Api and read by the form post; it carries no user
        /// entity.
        /// </summary>
        public class LogInResult
        {
            public SignInStatus Status { get; set; }
            public string ErrorMessage { get; set; }

            // ReSharper disable once UnusedAutoPropertyAccessor.Global
            public bool HasCommonPassword { get; set; }
        }

        /// <summary>
        /// Internal outcome of GetDetails, which also carries the user entity found for the name.
        /// </summary>
        private class DetailedLogInResult
        {
            public SignInStatus Status { get; set; }
            public BaseIdentityUser User { get; set; }
            public string ErrorMessage { get; set; }
        }

        [HttpPost]
        [AllowAnonymous]
        [NoValidateAntiForgeryToken]
        public async Task<ActionResult> Api(LogInViewModel model)
        {
            var result = await TryLogin(model);

            return JsonApi(result);
        }

        private async Task<LogInResult> TryLogin(LogInViewModel model)
        {
            // The session ID is replaced before authenticating, and this new ID is used for every
            // log entry and the session registration in this attempt.
            var sessionId = SessionHelper.ReplaceSessionID(HttpContext);

            var result = await GetDetails();

            // Failures are logged only when a user name was given, so a blank form leaves no
            // failure entry from this step.
            if (result.Status == SignInStatus.Success)
            {
                await UserAuthenticationLogSuccess(model.UserName, result.User?.ProviderName, result.User, sessionId);
            }
            else if (!string.IsNullOrEmpty(model.UserName))
            {
                UserAuthenticationLog.OnUnsuccessfullLogin(model.UserName, Resources.Lang.InvalidData, OwinContext.Request.RemoteIpAddress, sessionId);
            }

            // Every status other than Success ends the session, including LockedOut and
            // RequiresVerification.
            if (result.Status != SignInStatus.Success)
            {
                SessionHelper.AbandonSession(HttpContext);
            }

            // On success a common password overrides the message; the form post uses the flag
            // to send the user to change it.
            return (result.Status == SignInStatus.Success && (result.User?.HasCommonPassword ?? false))
                ? new LogInResult { Status = result.Status, ErrorMessage = Resources.Lang.YourPasswordIsACommonlyUsedPasswordChangeItToIncreaseTheSecurityOfYourAccount, HasCommonPassword = true }
                : new LogInResult { Status = result.Status, ErrorMessage = result.ErrorMessage };

            // Local function that captures model and sessionId; it returns an outcome and leaves
            // logging success to TryLogin.
            async Task<DetailedLogInResult> GetDetails()
            {
                // The UI culture is set before any resource string is read, so every message below
                // comes in the chosen language, or in the default language when Culture is null.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(model.Culture ?? LocalizationHelper.DefaultLanguage.Culture);

                // UserName is trimmed by its setter, so a value of "   " arrives as "" and fails
                // here without reaching the sign-in manager.
                if (string.IsNullOrWhiteSpace(model.UserName))
                    return new DetailedLogInResult { ErrorMessage = Resources.Lang.TheUsernameFieldIsRequired, Status = SignInStatus.Failure };

                // An invalid model is logged and rejected without any authentication attempt.
                if (!ModelState.IsValid)
                {
                    UserAuthenticationLog.OnUnsuccessfullLogin(model.UserName, Resources.Lang.InvalidData, OwinContext.Request.RemoteIpAddress, sessionId);
                    return new DetailedLogInResult { ErrorMessage = Resources.Lang.InvalidData, Status = SignInStatus.Failure };
                }

                try
                {
                    // With lockout counting on, each wrong password counts toward the account
                    // lockout; the cookie is persistent.
                    SignInStatus result = await SignInManager.PasswordSignInAsync(model.UserName, model.Password,
                        true, true);

                    // The user is loaded after the sign-in attempt to read the per-user failure
                    // message and the common-password flag.
                    BaseIdentityUser user = await UserManager.FindByNameAsync(model.UserName);
                    // For an unknown name that fails, DummyUser.AddFailedAccessAttempt decides the
                    // answer; when it returns true the reply is LockedOut with AccountIsBlocked,
                    // the same as for a real locked account.
                    if (user == null && result == SignInStatus.Failure && DummyUser.AddFailedAccessAttempt(model.UserName))
                    {
                        return new DetailedLogInResult { ErrorMessage = Resources.Lang.AccountIsBlocked, Status = SignInStatus.LockedOut, User = null };
                    }

                    // On Failure the user's own LastFailureLoggingMessage wins, and the generic
                    // invalid-credentials text is used only when it is null or no user exists.
                    var errorMessage = result switch
                    {
                        SignInStatus.Success => null,
                        SignInStatus.Failure => user?.LastFailureLoggingMessage ?? RentaRel.Framework.Authorization.Resources.Lang.InvalidUsernameOrPassword,
                        SignInStatus.RequiresVerification => Resources.Lang.AdditionalVerificationIsRequired,
                        SignInStatus.LockedOut => Resources.Lang.AccountIsBlocked,
                        _ => Resources.Lang.InternalServerError
                    };

                    return new DetailedLogInResult
                    {
                        ErrorMessage = errorMessage,
                        Status = result,
                        User = user
                    };
                }
                catch (Exception exception)
                {
                    // Any exception becomes a Failure with a generic message; the details go only
                    // to the error log.
                    Logger.LogError(Resources.Lang.LoginError, exception);
                    return new DetailedLogInResult { ErrorMessage = Resources.Lang.InternalServerError, Status = SignInStatus.Failure };
                }
            }
        }

        [HttpPost]
        [AllowAnonymous]
        [NoValidateAntiForgeryToken]
        public async Task<ActionResult> LogIn(LogInViewModel model)
        {
            // An already signed-in user skips authentication and is redirected straight away.
            if (User.Identity.IsAuthenticated)
            {
                return RedirectToApp(model);
            }

            var result = await TryLogin(model);

            if (result.HasCommonPassword)
            {
                // Overrides any requested target. ApplicationPath "/app/" gives
                // "/app/account/change-password", and a root path "/" gives
                // "/account/change-password".
                model.RedirectTo = $"{Request.ApplicationPath.TrimEnd('/')}/account/change-password";
            }

            if (result.Status == SignInStatus.Success)
            {
                return RedirectToApp(model);
            }

            // Failure and LockedOut appear as shield messages, RequiresVerification as a warning,
            // and any other status as an error.
            if (result.Status == SignInStatus.Failure || result.Status == SignInStatus.LockedOut)
            {
                OperationsSummary.ContextOperationMessages.AddShield(result.ErrorMessage);
            }
            else if (result.Status == SignInStatus.RequiresVerification)
            {
                OperationsSummary.ContextOperationMessages.AddWarning(result.ErrorMessage);
            }
            else
            {
                OperationsSummary.ContextOperationMessages.AddError(result.ErrorMessage);
            }

            // A fresh model keeps only the redirect fields, so the user name and password are not
            // sent back to the form.
            return View(new LogInViewModel {RedirectTo = model.RedirectTo, EncodeParams = model.EncodeParams});
        }

        /// <summary>
        /// Tries in order: a local RedirectTo, then a target taken from the decrypted EncodeParams,
        /// and finally an empty redirect.
        /// </summary>
        private ActionResult RedirectToApp(LogInViewModel model)
        {
            // Url.IsLocalUrl rejects absolute URLs to other hosts, so only same-site paths are
            // followed directly.
            if (!string.IsNullOrEmpty(model.RedirectTo) && Url.IsLocalUrl(model.RedirectTo))
            {
                return Redirect(model.RedirectTo);
            }

            if (!string.IsNullOrEmpty(model.EncodeParams))
            {
                var culture = UrlEncryptor.DecryptQueryString(model.EncodeParams);
                // Four spellings of the two target keys are tried; the first one that is non-null
                // wins.
                var urlForExceptionMessage = culture["RedirectTo"] ??
                                             culture["redirectTo"] ??
                                             culture["ReturnUrl"] ??
                                             culture["returnUrl"];

                // The found target is passed through EncryptUrl before redirecting.
                if (!string.IsNullOrWhiteSpace(urlForExceptionMessage)) return Redirect(UrlEncryptor.EncryptUrl(urlForExceptionMessage));
            }

            return Redirect("");
        }

        /// <summary>
        /// Shared by password login and SSO. user must be non-null, because its Id is read first.
        /// </summary>
        private async Task UserAuthenticationLogSuccess(string userName, string providerName, BaseIdentityUser user, string sessionId)
        {
            var roles = await UserManager.GetRolesAsync(user.Id);
            var roleCollection = new System.Collections.Specialized.NameValueCollection();
            foreach (var role in roles)
            {
                var userRole = await RoleManager.FindByNameAsync(role);
                // Each role name is looked up to find its provider. NameValueCollection keeps
                // several roles added under the same provider key.
                roleCollection.Add(userRole.RoleProvider, userRole.Name);
            }

            // The session is registered under the user name before the success entry is written.
            SessionHelper.RegisterSession(sessionId, userName);

            UserAuthenticationLog.OnSuccessfullLogin(userName, OwinContext.Request.RemoteIpAddress,
                sessionId, providerName, roleCollection);
        }

        #endregion

        #region Login with Adfs

        private IAuthenticationManager m_authenticationManager;

        private IAuthenticationManager AuthenticationManager => m_authenticationManager ?? (m_authenticationManager = OwinContext.Authentication);
        #endregion

        #region Login with Sso

        /// <summary>
        /// InProgress means a Windows challenge response has been sent and the browser has to come
        /// back to finish.
        /// </summary>
        public enum SsoLoginStatus
        {
            Success,
            InProgress,
            Fail
        };

        private async Task<SsoLoginStatus> SsoInternal()
        {
            // An existing cookie login is signed out and its session dropped before challenging,
            // so SSO always restarts from the Windows identity and returns InProgress on this
            // request.
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                AuthenticationManager.SignOut("ApplicationCookie");
                SessionHelper.AbandonSession(HttpContext);
                WindowsAuthExtensions.RequestChallenge(HttpContext);
                return SsoLoginStatus.InProgress;
            }

            // Without a Windows identity yet, a challenge is issued and the next request carries
            // one.
            if (!HttpContext.Request.LogonUserIdentity.IsAuthenticated)
            {
                WindowsAuthExtensions.RequestChallenge(HttpContext);
                return SsoLoginStatus.InProgress;
            }
            if (Request.LogonUserIdentity.IsAuthenticated)
            {
                // The Windows SID string is the provider key under the "AD" login provider; only
                // accounts with that external login linked are found.
                var login = new UserLoginInfo("AD", Request.LogonUserIdentity.User.ToString());
                var user = await UserManager.FindAsync(login);
                if (user != null)
                {
                    var sessionId = SessionHelper.ReplaceSessionID(HttpContext);
                    // Persistent cookie, with rememberBrowser off.
                    await SignInManager.SignInAsync(user, true, false);
                    await UserAuthenticationLogSuccess(user.UserName, user.ProviderName, user, sessionId);
                    return SsoLoginStatus.Success;
                }
            }
            // Reached when no linked account exists. The log uses the current session ID, because
            // no replacement was made on this path.
            UserAuthenticationLog.OnUnsuccessfullLogin(Request.LogonUserIdentity.Name, Resources.Lang.InvalidData, OwinContext.Request.RemoteIpAddress, SessionHelper.GetSessionID(HttpContext));
            SessionHelper.AbandonSession(HttpContext);
            return SsoLoginStatus.Fail;
        }

        [AllowAnonymous]
        [HttpGet]
        [NoValidateAntiForgeryToken]
        public async Task<ActionResult> ApiSso()
        {
            // When Windows auth is disabled the reply is Fail without touching any authentication
            // state.
            var result = WindowsAuthExtensions.Enabled
                ? await SsoInternal()
                : SsoLoginStatus.Fail;
            return JsonApi(result);
        }

        [AllowAnonymous]
        [HttpGet]
        [NoValidateAntiForgeryToken]
        public async Task<ActionResult> Sso(string redirectTo, string returnUrl)
        {
            string urlRequested = redirectTo ?? returnUrl;

            if (!WindowsAuthExtensions.Enabled)
            {
                // With SSO disabled, the user falls back to the normal login page with the same
                // parameters.
                return RedirectToAction<LogInController>(c => c.LogIn(redirectTo, returnUrl));
            }

            var result = await SsoInternal();
            // Url.IsLocalUrl returns false for a null or empty target, so a successful SSO with no
            // target goes home, while a failed one shows the login form keeping the target.
            return result switch
            {
                SsoLoginStatus.InProgress => new EmptyResult(),
                SsoLoginStatus.Success => Url.IsLocalUrl(urlRequested)
                    ? Redirect(urlRequested)
                    : RedirectToAction<HomeController>(c => c.Index()),
                SsoLoginStatus.Fail => View(new LogInViewModel { RedirectTo = urlRequested }),
                _ => throw new InvalidOperationException($"Unknown result {result}.")
            };
        }

        #endregion Login with Sso
    }
}
