/*
 * Ends an authenticated user's session. It unregisters the session ID, logs the logout with user
 * name, remote IP and session ID, signs out of the OWIN authentication types, then abandons the
 * ASP.NET session and renders the logout view.
 */
using Microsoft.AspNet.Identity;
using System.Web;
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Filters.Attributes;
using RentaRel.Framework.Mvc.Helpers;
using RentaRel.Framework.Mvc.Common.Log;
using Microsoft.Owin.Security;
using MvcCodeRouting.Web.Mvc;

namespace RentaRel.Framework.Mvc.Features.Account.LogOut
{
	public class LogOutController : MvcController
	{
        private IAuthenticationManager m_authenticationManager;
        private IAuthenticationManager AuthenticationManager => m_authenticationManager ?? (m_authenticationManager = OwinContext.Authentication);

        [DefaultAction]
        [HttpGet]
        [Authorize]
        public ActionResult LogOut()
        {
            var sessionId = SessionHelper.GetSessionID( HttpContext );
            string user;
            SessionHelper.UnregisterSession(sessionId, out user);
            UserAuthenticationLog.OnLogout(AuthenticationManager.User.Identity.Name, OwinContext.Request.RemoteIpAddress, sessionId);
            // When AdfsHelper reports it is enabled, the Federation authentication type is signed
            // out along with the application cookie; otherwise only the cookie is cleared.
            if (AdfsHelper.IsEnabled)
            {
                AuthenticationManager.SignOut(new string[] { "Federation", "ApplicationCookie" });
            }
            else
            {
                AuthenticationManager.SignOut(new string[] { "ApplicationCookie" });
            }
            SessionHelper.AbandonSession(HttpContext);
            return View();
        }
    }
}
