/*
 * Answers whether the current session has timed out according to UserAutomaticLogoutManager,
 * writing True or False as the response body. IRequiresSessionState makes Session available to the
 * handler.
 */
using System.Web;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Web.UserManagement;

namespace RentaRel.BusinessPlatform.Web.Controls.Handlers {
    public sealed class AutomaticLogoutHandler : IHttpHandler, IRequiresSessionState {
        public void ProcessRequest(HttpContext context) {
            if (!string.IsNullOrEmpty(context.Session.SessionID) && UserAutomaticLogoutManager.IsSessionTimedOut(context.Session.SessionID)) {
                context.Response.Write(true);
                return;
            }

            context.Response.Write(false);
        }

        public bool IsReusable { get { return true; } }
    }
}
