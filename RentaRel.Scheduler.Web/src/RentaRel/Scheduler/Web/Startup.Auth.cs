/*
 * Sets up OWIN sign-in for the scheduler. Identity role, user and sign-in managers are created
 * once per request, and factories are registered that fetch them from the current request. A
 * configuration switch then installs one of two pipelines. One is a local cookie whose identity is
 * bound to the ASP.NET session id and reissued when it expires or its security stamp changes. The
 * other is ADFS through WS-Federation, where a cookie is issued after the token is checked and
 * role claims are added from the local user store. In both pipelines, each request validated with
 * a usable session calls RegisterSession, which can produce a login log entry.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.WsFederation;
using Owin;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.Hosting;
using RentaRel.Framework;
using RentaRel.Framework.Authorization.Interfaces;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Mvc.Common.Log;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Helpers;

namespace RentaRel.Scheduler.Web
{
    public partial class Startup
    {
        /// <summary>
        /// The per-context managers must be registered before any cookie middleware, because the
        /// validation callbacks read them with OwinContext.Get and skip all checks when none is
        /// found.
        /// </summary>
        public void ConfigureAuth(IAppBuilder app)
        {
            // Set Identity configs
            app.CreatePerOwinContext<RoleManager<BaseIdentityRole>>(BaseIdentityRoleManager.Create);
            app.CreatePerOwinContext<UserManager<BaseIdentityUser>>(BaseIdentityUserManager.Create);
            app.CreatePerOwinContext<SignInManager<BaseIdentityUser, string>>(BaseIdentitySignInManager.Create);

            // Set Identity for using in NuGet components
            ObjectBuilder.RegisterFactory<IUserManager<BaseIdentityUser>>(c => System.Web.HttpContext.Current.GetOwinContext().Get<UserManager<BaseIdentityUser>>());
            // Like the other two factories, this lambda resolves through HttpContext.Current, so
            // it only yields a manager while a request is being processed.
            ObjectBuilder.RegisterFactory<IRoleManager<BaseIdentityUser, BaseIdentityRole>>(c => System.Web.HttpContext.Current.Request.GetOwinContext().Get<RoleManager<BaseIdentityRole>>());
            ObjectBuilder.RegisterFactory<ISignInManager<BaseIdentityUser>>(c => System.Web.HttpContext.Current.GetOwinContext().Get<SignInManager<BaseIdentityUser, string>>());

            // Configure the sign in cookie
            if (AdfsHelper.IsEnabled)
            {
                SetAdfsAuth(app);
            }
            else
            {
                SetApplicationAuth(app);
            }
        }

        /// <summary>
        /// Local login: a sliding, HttpOnly, SameSite=Strict cookie whose lifetime equals the
        /// session-state timeout, so 20 minutes of session timeout gives a 20-minute cookie that is
        /// renewed while the user stays active.
        /// </summary>
        private void SetApplicationAuth(IAppBuilder app)
        {
            // The chunking cookie manager splits a large identity across several cookies. The
            // empty OnApplyRedirect means a 401 is not turned into a redirect to LoginPath.
            app.UseCookieAuthentication(
                new CookieAuthenticationOptions()
                {
                    AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie,
                    LoginPath = new PathString("/"),
                    LogoutPath = new PathString("/"),
                    CookieName = "app_cookie",
                    CookiePath = HostingEnvironment.ApplicationVirtualPath,
                    CookieHttpOnly = true,
                    CookieManager = new Microsoft.Owin.Host.SystemWeb.SystemWebChunkingCookieManager(),
                    SlidingExpiration = true,
                    ExpireTimeSpan = System.TimeSpan.FromMinutes(GetSessionTimeout()),
                    CookieSameSite = Microsoft.Owin.SameSiteMode.Strict,
                    CookieSecure = SecurityMvcWebConfigurationSection.Current.CookieSecureOption,
                    Provider = new CookieAuthenticationProvider
                    {
                        OnResponseSignIn = context =>
                        {
                            // The HttpContextBase is stored in the OWIN environment under its full
                            // type name. It supplies the session id that is written into the
                            // cookie as a claim named after the configured session cookie, and
                            // OnValidateIdentity later compares that claim with the request's
                            // session id.
                            HttpContextBase httpContext = context.OwinContext.Get<HttpContextBase>(typeof(HttpContextBase).FullName);

                            // Add user session id claim to identity
                            context.Identity.AddClaim(new Claim(SecurityMvcWebConfigurationSection.Current.SessionCookieName, SessionHelper.GetSessionID(httpContext)));
                        },
                        OnValidateIdentity = async context =>
                        {
                            // Runs for each request that carries the application cookie. A user
                            // who is missing or whose session does not match is rejected, and a
                            // stale identity is rebuilt.
                            ClaimsIdentity identity = context.Identity;

                            // Set logut time
                            var expiredClaim = identity.FindFirst(ClaimTypes.Expired);
                            // The default lies one minute in the past. With no Expired claim, or
                            // one that cannot be parsed, the identity counts as expired and is
                            // refreshed on this request. For example, a claim holding a time 10
                            // minutes ahead keeps the current identity unless the security stamp
                            // differs.
                            var expiredTime = DateTime.UtcNow.AddMinutes(-1);
                            DateTime expiredTimeOut;

                            if (expiredClaim != null
                                && DateTime.TryParse(expiredClaim.Value, out expiredTimeOut))
                            {
                                expiredTime = expiredTimeOut;
                            }

                            // Get manager
                            UserManager<BaseIdentityUser> manager = context.OwinContext.Get<UserManager<BaseIdentityUser>>();

                            // Without a user manager in the context, no check is made and the
                            // cookie identity is accepted as it is.
                            if (manager != null)
                            {
                                // Search user
                                BaseIdentityUser user = await manager.FindByIdAsync(identity.GetUserId());

                                // A user id that is no longer found in the store ends the sign-in
                                // at once, and the cookie is removed on the response.
                                if (user == null)
                                {
                                    // Logout
                                    RejectIdentityAndSignOut(context, context.Options.AuthenticationType);

                                    return;
                                }

                                // Does login user/session conflict with another session?
                                bool isFactory = identity.FindFirst("IdentityFactoryThumbprint")?.Value == BaseIdentityClaimsFactory.IdentityFactoryThumbprint;
                                // The session id stored in the cookie at sign-in. The line above
                                // flags identities built by BaseIdentityClaimsFactory, which must
                                // also match a registered session.
                                string identitySessionId = identity.FindFirst(SecurityMvcWebConfigurationSection.Current.SessionCookieName)?.Value;
                                // The current request's session id. A cookie copied into another
                                // session, or an identity that lacks the session claim, fails the
                                // equality test below and is signed out.
                                string contextSessionId = SessionHelper.GetSessionID(context.OwinContext);

                                // Validate session
                                if (identitySessionId != contextSessionId
                                        || (isFactory && !SessionHelper.IsRegisteredSessionExist(contextSessionId)))
                                {
                                    // Logout
                                    RejectIdentityAndSignOut(context, context.Options.AuthenticationType);

                                    return;
                                }

                                // Get current user security stamp
                                string securityStamp = await manager.GetSecurityStampAsync(user.Id);

                                // Get identity security stamp
                                string identityStamp = identity.FindFirst("AspNet.Identity.SecurityStamp")?.Value;

                                // Check identity expiration or security stamp to update session
                                if (expiredTime < DateTime.UtcNow || !securityStamp.Equals(identityStamp))
                                {
                                    // Check whether we are in a request
                                    if (HttpContext.Current != null)
                                    {
                                        // Update identity
                                        ClaimsIdentity newIdentity = await manager.ClaimsIdentityFactory.CreateAsync(manager, user, DefaultAuthenticationTypes.ApplicationCookie);
                                       
                                        // The grant makes the cookie middleware write a new
                                        // persistent cookie for the rebuilt identity on this
                                        // response. ReplaceIdentity then makes the current request
                                        // use that identity too.
                                        context.OwinContext.Authentication.AuthenticationResponseGrant = new AuthenticationResponseGrant(new ClaimsPrincipal(newIdentity), new AuthenticationProperties() { IsPersistent = true });
                                        
                                        context.ReplaceIdentity(newIdentity);

                                        // This check runs after the identity has been replaced, so
                                        // an empty session id still rejects the request and signs
                                        // it out.
                                        if (string.IsNullOrEmpty(contextSessionId))
                                        {
                                            // Logout if session id is empty
                                            RejectIdentityAndSignOut(context, context.Options.AuthenticationType);
                                        }
                                        else  if (SessionHelper.RegisterSession(contextSessionId, user.UserName))
                                        {
                                            // Add custom log
                                            IList<string> userRoles = await manager.GetRolesAsync(user.Id);
                                            // Roles are collected as provider-to-name pairs for
                                            // the log entry. NameValueCollection keeps every value
                                            // added under one key, so two roles from the same
                                            // provider are both recorded.
                                            System.Collections.Specialized.NameValueCollection roleCollection = new System.Collections.Specialized.NameValueCollection();

                                            if (userRoles != null && userRoles.Count() > 0)
                                            {
                                                RoleManager<BaseIdentityRole> roleManager = context.OwinContext.Get<RoleManager<BaseIdentityRole>>();

                                                // With no role manager, or a user with no roles, the
                                                // log entry is written with an empty collection.
                                                if (roleManager != null)
                                                {
                                                    foreach (var userRole in userRoles)
                                                    {
                                                        var roleObj = await roleManager.FindByNameAsync(userRole);

                                                        // Add name and profider
                                                        roleCollection.Add(roleObj.RoleProvider, roleObj.Name);
                                                    }
                                                }
                                            }

                                            // Logged as a restored login, and only when
                                            // RegisterSession reports true for this session and
                                            // user.
                                            UserAuthenticationLog.OnRestoredLogin(user.UserName, context.OwinContext.Request.RemoteIpAddress, contextSessionId, user.ProviderName, roleCollection);
                                        }
                                    }
                                }
                            }
                        },
                        OnApplyRedirect = context => { }
                    }
                });


            // Configure login from external service (for example Facebook).
            // Uses a separate cookie to temporarily identify a user before they log in with facebook.
            app.UseExternalSignInCookie(DefaultAuthenticationTypes.ExternalCookie);
        }

        /// <summary>
        /// ADFS login. WS-Federation signs its result into the ApplicationCookie type, so after the
        /// token is validated the cookie middleware below issues the application cookie.
        /// </summary>
        private void SetAdfsAuth(IAppBuilder app)
        {
            // Set authentication type
            app.SetDefaultSignInAsAuthenticationType(DefaultAuthenticationTypes.ApplicationCookie);

            // This setup uses a plain cookie manager without chunking and has no ExpireTimeSpan.
            // Instead, each sign-in sets the expiry itself.
            app.UseCookieAuthentication(
                new CookieAuthenticationOptions()
                {
                    AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie,
                    CookieManager = new Microsoft.Owin.Host.SystemWeb.SystemWebCookieManager(),
                    SlidingExpiration = true,
                    CookieName = "app_cookie",
                    CookiePath = HostingEnvironment.ApplicationVirtualPath,
                    CookieHttpOnly = true,
                    CookieSameSite = Microsoft.Owin.SameSiteMode.Strict,
                    CookieSecure = SecurityMvcWebConfigurationSection.Current.CookieSecureOption,
                    Provider = new CookieAuthenticationProvider
                    {
                        OnResponseSignIn = context =>
                        {
                            // Adding session cookies
                            context.Properties.ExpiresUtc = DateTimeOffset.UtcNow.AddMinutes(GetSessionTimeout());
                            // The ticket expires the session timeout after sign-in, for example
                            // now plus 30 minutes, and is persisted as a cookie with an explicit
                            // expiry.
                            context.Properties.IsPersistent = true;
                        },
                        OnValidateIdentity = async context =>
                        {
                            // Runs for each request carrying the ADFS-issued cookie. Unlike the
                            // local pipeline, the session id is not compared with any claim here.
                            ClaimsIdentity identity = context.Identity;

                            // Get manager
                            UserManager<BaseIdentityUser> manager = context.OwinContext.Get<UserManager<BaseIdentityUser>>();

                            if (manager != null)
                            {
                                // Get current user
                                BaseIdentityUser user = await manager.FindByNameAsync(identity.Name);
                                // The user is looked up by name. If the name is unknown, both the
                                // application cookie and the WS-Federation authentication type are
                                // signed out.
                                if (user == null)
                                {
                                    // Logout
                                    RejectIdentityAndSignOut(context, context.Options.AuthenticationType, WsFederationAuthenticationDefaults.AuthenticationType);

                                    return;
                                }

                                // Check session id (prevent multisession)
                                string sessionId = SessionHelper.GetSessionID(context.OwinContext);

                                // An empty session id signs out only the application cookie. A
                                // non-empty one is passed to RegisterSession on each validated
                                // request.
                                if(string.IsNullOrEmpty(sessionId))
                                {
                                    // Logout
                                    RejectIdentityAndSignOut(context, context.Options.AuthenticationType);
                                }
                                else if (SessionHelper.RegisterSession(sessionId, user.UserName))
                                {
                                    // Add custom log

                                    System.Collections.Specialized.NameValueCollection roleCollection = new System.Collections.Specialized.NameValueCollection();
                                    // Reads the Role claims already on the identity, including
                                    // those added in SecurityTokenValidated from the local store.
                                    var roleClaims = identity.Claims.Where(claim => claim.Type == ClaimTypes.Role).ToList();

                                    if (roleClaims.Any())
                                    {
                                        RoleManager<BaseIdentityRole> roleManager = context.OwinContext.Get<RoleManager<BaseIdentityRole>>();

                                        if (roleManager != null)
                                        {
                                            foreach (var userRole in roleClaims)
                                            {
                                                var roleObj = await roleManager.FindByNameAsync(userRole.Value);

                                                // Add name and profider
                                                roleCollection.Add(roleObj.RoleProvider, roleObj.Name);
                                            }
                                        }
                                    }

                                    // Logged as a successful login, and only when RegisterSession
                                    // reports true. The local pipeline logs the same event as a
                                    // restored login.
                                    UserAuthenticationLog.OnSuccessfullLogin(user.UserName, context.OwinContext.Request.RemoteIpAddress, sessionId, user.ProviderName, roleCollection);
                                }
                            }
                        },
                        OnApplyRedirect = context => { }
                    },
                });

            // Configure ADFS
            app.UseWsFederationAuthentication(
                new WsFederationAuthenticationOptions()
                {
                    MetadataAddress = AdfsHelper.Metadata,
                    Wtrealm = AdfsHelper.Realm,
                    UseTokenLifetime = false,
                    Notifications = new WsFederationAuthenticationNotifications
                    {
                        SecurityTokenValidated = async notification =>
                        {
                            // Runs once the ADFS token has been validated and before the
                            // application cookie is issued, so every claim added here ends up in
                            // the cookie.
                            var identity = notification.AuthenticationTicket.Identity;

                            // Set NameIdentifier claim from primarysid if empty
                            if (string.IsNullOrEmpty(identity.FindFirst(ClaimTypes.NameIdentifier)?.Value))
                            {
                                // If the token has no NameIdentifier, or an empty one, the primary
                                // SID is added in its place. When the token has neither, the claim
                                // is added with an empty value.
                                identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, identity.FindFirst(ClaimTypes.PrimarySid)?.Value ?? ""));
                            }

                            // Get manager
                            UserManager<BaseIdentityUser> manager = notification.OwinContext.Get<UserManager<BaseIdentityUser>>();

                            // Without a manager, or without a matching local user, sign-in still
                            // goes ahead with only the claims from the token.
                            if (manager != null)
                            {
                                // Get current user
                                BaseIdentityUser user = await manager.FindByNameAsync(identity.Name);

                                if (string.IsNullOrEmpty(user?.Id))
                                {
                                    return;
                                }

                                // Get user roles
                                IList<string> roles = await manager.GetRolesAsync(user.Id);

                                // Each role the local store holds for the user becomes a Role
                                // claim. A role that the token already carries gets a second,
                                // identical claim.
                                if (roles != null && roles.Count > 0)
                                {
                                    foreach (string roleName in roles)
                                    {
                                        identity.AddClaim(new Claim(ClaimTypes.Role, roleName));
                                    }
                                }
                            }
                        }
                    }
                });

        }

        /// <summary>
        /// RejectIdentity drops the identity for the current request. SignOut asks each listed
        /// middleware to clear its cookie on the response, so callers pass only the types that
        /// should be cleared.
        /// </summary>
        private void RejectIdentityAndSignOut(CookieValidateIdentityContext context, params string[] authenticationTypes)
        {
            context.RejectIdentity();
            context.OwinContext.Authentication.SignOut(authenticationTypes);

        }

        /// <summary>
        /// Get session timeout
        /// </summary>
        private static int GetSessionTimeout()
        {
            // The session-state section supplies the timeout shared by both cookie setups.
            // TotalMinutes is truncated, so a 20-minute timeout gives 20 and 90 seconds gives 1.
            System.Web.Configuration.SessionStateSection sessionState = ConfigurationManager.GetSection("system.web/sessionState") as System.Web.Configuration.SessionStateSection;

            if (sessionState != null)
            {
                return (int)sessionState.Timeout.TotalMinutes;
            }

            // Used when the sessionState section cannot be read as a SessionStateSection.
            return 30;
        }
    }
}
