/*
 * Sends the user to the identity provider as an auto-posted form. Redirect signs the user on if
 * needed, then posts the user's token as SAMLResponse to a VIP.SignOn address next to the
 * destination. RedirectToVIP posts to the configured IdentityProvider and adds the token only if
 * one can be found. Both methods add keys to the caller's dictionary.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
    using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;
    using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
    using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
	using System;
	using System.Collections.Generic;
	using System.Web;

    /// <summary>
    /// Provides methods for sending generated request to specified URL.
    /// </summary>
    public static class Transporter
    {

        /// <summary>
        /// Send external request.
        /// </summary>
        /// <param name="a_destinationUrl">The destination URL.</param>
        /// <param name="a_dataToSend">The structured request data.</param>
        /// <param name="a_context">The current HTTP context.</param>
        public static void Redirect(string a_destinationUrl, Dictionary<string, string> a_dataToSend, HttpContext a_context)
        {
            // Ensures a current user exists before its token is read below.
            if (AuthorizationProviderFactory.CurrentUser == null)
            {
                AuthorizationProviderFactory.PerformLogOn();
            }
            // The address is cut after the last '/' and VIP.SignOn is appended, so "x/y/page"
            // becomes "x/y/VIP.SignOn". With no '/', LastIndexOf returns -1 and the result is just
            // "VIP.SignOn".
            var _idp = a_destinationUrl.Substring(0, a_destinationUrl.LastIndexOf("/", StringComparison.CurrentCulture) + 1) + "VIP.SignOn";
           
            // The current user must implement ITokenHandler, as UserInfoFull and UserInfoRaw do,
            // because the next line reads from this result.
            var _tokenHandler = AuthorizationProviderFactory.CurrentUser as ITokenHandler;
            // Dictionary.Add throws if the key is already there, so callers must not pass
            // SAMLResponse or RelayState themselves.
            a_dataToSend.Add("SAMLResponse", _tokenHandler.TokenContent);
            a_dataToSend.Add("RelayState", a_destinationUrl);
			PostBindingBuilder.Send(_idp, a_dataToSend, a_context);
        }

        internal static void RedirectToVIP(Dictionary<string, string> a_dataToSend, HttpContext a_context)
        {
            // The session user is tried first, then the request principal. If neither carries a
            // token, the post goes out without TokenContent.
            var tokenHandler = (AuthorizationProviderFactory.CurrentUser as ITokenHandler) ?? (a_context.User as ITokenHandler);
            if (tokenHandler != null)
            {
                a_dataToSend.Add("TokenContent", tokenHandler.TokenContent);
            }
            // The relay state is the application root as an absolute virtual path, for example "/"
            // or "/app/".
            a_dataToSend.Add("RelayState", System.Web.VirtualPathUtility.ToAbsolute("~/"));
			PostBindingBuilder.Send(IPConfiguration.SoleInstance["IdentityProvider"], a_dataToSend, a_context);
        }
    }
}
