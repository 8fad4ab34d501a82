/*
 * Logs the user out by removing the session user, then redirects to a configured logout page or,
 * in FORCE mode, to the first page. With neither set, the response goes out without a redirect.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
    using System.Web;
    using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;

    /// <summary>
    /// Implement custom logout procedure.
    /// </summary>
    public class Logout : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        #region Implemented Public Properties

        /// <inheritdoc/>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region Implemented Public Methods

        /// <inheritdoc/>
        public void ProcessRequest(HttpContext context)
        {
            // USER_INFO is the key SessionUserCollector stores the user under, so clearing it
            // drops the signed-in user for this session.
            context.Session["USER_INFO"] = null;

            // Response.Redirect(string) ends the response by default. So the FORCE check below
            // only runs when LogoutPage is null or empty.
            if (IPConfiguration.SoleInstance["LogoutPage"] != null && IPConfiguration.SoleInstance["LogoutPage"].Length > 0)
            {
                context.Response.Redirect(IPConfiguration.SoleInstance["LogoutPage"]);
            }

            if (IPConfiguration.SoleInstance["LogoutRedirectMode"] == "FORCE")
            {
                context.Response.Redirect(IPConfiguration.SoleInstance["firstPage"]);
            }
        }
        #endregion
    }
}
