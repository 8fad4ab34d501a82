/*
 * HTTP handler that sends the user to the identity provider's change-unit flow. It works like
 * ChangePassword but also passes IdentityUrl, the log-on application URL of the current
 * authorization provider, so the provider knows which application the request came from.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
    using System.Collections.Generic;
    using System.Web;
    using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.DataAccess;

    /// <summary>
    /// Implements HTTP Handler redirecting to changing any user credentials in new environment.
    /// </summary>
    public class ChangeUnit : IHttpHandler, System.Web.SessionState.IRequiresSessionState, ISessionAccess
    {
        #region Properties

        /// <inheritdoc/>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Session properties

        /// <inheritdoc/>
        public System.Web.SessionState.HttpSessionState Session { get; private set; }
        #endregion

        #region Implemented Public Methods

        /// <inheritdoc/>
        public void ProcessRequest(HttpContext a_context)
        {
            this.Session = a_context.Session;
            // The provider must implement IAuthorizationProviderExtend, or the cast throws
            // InvalidCastException. The dictionary is new on each call because RedirectToVIP adds
            // keys to it, and adding a key twice throws.
            Transporter.RedirectToVIP(new Dictionary<string, string>() { { "REDIRECT_MODE", "CHANGE_UNIT" }, { "IdentityUrl", ((IAuthorizationProviderExtend)AuthorizationProviderFactory.AuthorizationProvider).LogOnApplicationUrl.Value } }, a_context);
        }
        #endregion
    }
}
