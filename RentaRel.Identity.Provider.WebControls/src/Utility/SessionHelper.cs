using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;

namespace RentaRel.Identity.Provider.WebControls.Utility
{
    /// <summary>
    /// The ASP.NET session around sign-on: ends it, gives the browser a fresh session id, and says
    /// when cookies are marked secure (appSettings CookieSecureOption, default SameAsRequest).
    /// </summary>
    public static class SessionHelper
    {
        private static SessionStateSection Section =>
            (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");

        public static string SessionCookieName => Section.CookieName;

        public static CookieSecureOption CookieSecureOption =>
            Enum.TryParse(ConfigurationManager.AppSettings["CookieSecureOption"], true, out CookieSecureOption option)
                ? option
                : CookieSecureOption.SameAsRequest;

        /// <summary>
        /// Ends the session and expires its cookie in the browser.
        /// </summary>
        public static void AbandonSession(HttpContext a_context)
        {
            a_context.Session?.Abandon();
            a_context.Response.Cookies.Add(new HttpCookie(SessionCookieName, string.Empty) { Expires = DateTime.Now.AddYears(-1) });
        }

        /// <summary>
        /// Issues a new session id to the browser, so an id known before sign-on is not used after it.
        /// </summary>
        public static void ReplaceSessionID(HttpContext a_context)
        {
            var manager = new SessionIDManager();
            manager.Initialize();
            manager.SaveSessionID(a_context, manager.CreateSessionID(a_context), out _, out _);
        }

        /// <summary>
        /// With sessions kept in SQL Server, runs its DeleteExpiredSessions procedure; other modes
        /// drop expired sessions themselves.
        /// </summary>
        public static void DeleteExpiredSessions()
        {
            if (Section.Mode != SessionStateMode.SQLServer)
                return;
            using (var connection = new SqlConnection(Section.SqlConnectionString))
            using (var command = new SqlCommand("DeleteExpiredSessions", connection) { CommandType = System.Data.CommandType.StoredProcedure })
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
