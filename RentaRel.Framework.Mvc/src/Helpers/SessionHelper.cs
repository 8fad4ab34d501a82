/*
 * Wraps session handling: it ends sessions and issues new ids through its own SessionIDManager,
 * and reads the id from the configured cookie for HttpContext, HttpContextBase, OWIN and
 * HttpRequest callers. It also keeps a process-wide registry that maps each session id to a user
 * name and a last-activity time in UTC, which is safe to use from many threads.
 * DeleteExpiredSessions runs the SQL Server session store's cleanup procedure only when
 * sessionState is configured for SQLServer.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using Microsoft.Owin;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Log;
namespace RentaRel.Framework.Mvc.Helpers
{
    public static class SessionHelper
    {
        #region Static members

        /// <summary>
        /// This is null when the section is missing; DeleteExpiredSessions guards against that with
        /// ?. before reading Mode.
        /// </summary>
        private static readonly SessionStateSection Sm_sessionStateSection = WebConfigurationManager.GetSection("system.web/sessionState") as SessionStateSection;
        private static readonly ISessionIDManager Sm_sessionIDManager = CreateSessionIDManager();
		/// <summary>
		/// Key is the session id; value is (user name, last activity in UTC). The registry lives
		/// only in this process's memory.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Tuple<string, DateTime>> Sm_sessions = new ConcurrentDictionary<string, Tuple<string, DateTime>>();

        /// <summary>
        /// Mono keeps the sessionState settings per manager instance, read by Initialize, so this
        /// manager reads them itself rather than relying on the session module's manager.
        /// </summary>
        private static ISessionIDManager CreateSessionIDManager()
        {
            var manager = new SessionIDManager();
            manager.Initialize();
            return manager;
        }

        #endregion

        #region Session management helper methods

        public static void AbandonSession( this HttpContext a_context )
        {
            // Clear empties the items at once, so code later in this request sees no data; Abandon
            // on its own ends the session only when the request finishes.
            a_context.Session.Clear();
            a_context.Session.Abandon();

            // Removing the response cookie drops any copy set earlier in this response. The empty
            // cookie dated 1970 then tells the browser to delete the one it holds.
            a_context.Response.Cookies.Remove( SecurityMvcWebConfigurationSection.Current.SessionCookieName );
            var sessionCookie = new HttpCookie( SecurityMvcWebConfigurationSection.Current.SessionCookieName, "" ) { Expires = new DateTime( 1970, 01, 01, 0, 0, 0, DateTimeKind.Utc ) };
            a_context.Response.Cookies.Add( sessionCookie );
        }

        public static string ReplaceSessionID( this HttpContext a_context )
        {
            // Both copies are dropped: the manager's GetSessionID no longer finds the old id in
            // the request, and only the cookie that SaveSessionID writes is sent back.
            a_context.Response.Cookies.Remove( SecurityMvcWebConfigurationSection.Current.SessionCookieName );
            a_context.Request.Cookies.Remove( SecurityMvcWebConfigurationSection.Current.SessionCookieName );
            var sessionId = Sm_sessionIDManager.CreateSessionID( a_context );
            Sm_sessionIDManager.SaveSessionID( a_context, sessionId, out var redirected, out var cookieAdded );
            return sessionId;
        }

        /// <summary>
        /// The HttpContextBase overloads unwrap to the underlying HttpContext through
        /// ApplicationInstance.Context and delegate to the HttpContext versions.
        /// </summary>
        public static void AbandonSession( this HttpContextBase a_context )
        {
            AbandonSession( a_context.ApplicationInstance.Context );
        }

        public static string ReplaceSessionID( this HttpContextBase a_context )
        {
            return ReplaceSessionID( a_context.ApplicationInstance.Context );
        }

        public static string GetSessionID( this HttpContext a_context )
        {
            return Sm_sessionIDManager.GetSessionID( a_context );
        }

        public static string GetSessionID( this HttpContextBase a_context )
        {
            return GetSessionID( a_context.ApplicationInstance.Context );
        }

        /// <summary>
        /// The OWIN and HttpRequest variants read the raw cookie value directly rather than going
        /// through the ID manager.
        /// </summary>
        public static string GetSessionID( this IOwinContext a_context )
        {
            return a_context.Request.Cookies[SecurityMvcWebConfigurationSection.Current.SessionCookieName];
        }

        public static string GetSessionID(this HttpRequest a_request)
        {
            return a_request.Cookies[SecurityMvcWebConfigurationSection.Current.SessionCookieName]?.Value;
        }

        #endregion

        #region Last session time management helper methods

        /// <summary>
        /// Returns true when the id was new. It returns false when an entry already existed; that
        /// entry is overwritten with the new user and time. For example, registering "abc" twice
        /// gives true and then false.
        /// </summary>
        public static bool RegisterSession( string a_sessionId, string a_userName )
        {
            var addingNew = true;
            Sm_sessions.AddOrUpdate( a_sessionId, Tuple.Create( a_userName, DateTime.UtcNow ), ( s, u ) =>
            {
                addingNew = false;
                return Tuple.Create( a_userName, DateTime.UtcNow );
            } );
            return addingNew;
        }

        /// <summary>
        /// Refreshes the time only for an id that is already registered. TryUpdate compares against
        /// the value just read, so if another thread changed the entry in between, this returns
        /// false and does not retry.
        /// </summary>
        public static bool UpdateSessionActivity( string a_sessionId )
        {
            return Sm_sessions.TryGetValue( a_sessionId, out var currentValue ) && Sm_sessions.TryUpdate( a_sessionId, Tuple.Create( currentValue.Item1, DateTime.UtcNow ), currentValue );
        }

        public static bool IsRegisteredSessionExist( string a_sessionId )
        {
            return Sm_sessions.ContainsKey( a_sessionId );
        }

        public static DateTime GetLastActivity( string a_sessionId )
        {
            // Unknown ids give DateTime.MinValue, so elapsed-time checks against it see the
            // session as idle for a very long time.
            return Sm_sessions.TryGetValue( a_sessionId, out var currentValue ) ? currentValue.Item2 : DateTime.MinValue;
        }

        public static bool UnregisterSession( string a_sessionId, out string a_userName )
        {
            // When the id was not registered, the method returns false and sets the user name to
            // null.
            if ( !Sm_sessions.TryRemove( a_sessionId, out var value ) )
            {
                a_userName = null;
                return false;
            }

            a_userName = value.Item1;
            return true;
        }

        public static void DeleteExpiredSessions()
        {
            // Does nothing unless the configured session mode is SQLServer. It then calls
            // dbo.DeleteExpiredSessions on the configured session connection string.
            if ( Sm_sessionStateSection?.Mode != SessionStateMode.SQLServer )
                return;

            using ( var sqlConnection = new SqlConnection( Sm_sessionStateSection.SqlConnectionString ) )
            using ( var sqlCommand = new SqlCommand { Connection = sqlConnection, CommandType = CommandType.StoredProcedure, CommandText = "dbo.DeleteExpiredSessions" } )
            {
                try
                {
                    // A newly created connection starts closed, so in practice it is always opened
                    // here.
                    if ( sqlConnection.State != ConnectionState.Open )
                        sqlConnection.Open();

                    sqlCommand.ExecuteNonQuery();
                }
                catch ( Exception ex )
                {
                    // Failures are logged and not rethrown, so callers never see an exception from
                    // the cleanup.
                    Logger.LogError( "An error occurred while deleting expired sessions from SQL Server session store.", ex );
                }
                finally
                {
                    if ( sqlConnection.State != ConnectionState.Closed )
                        sqlConnection.Close();
                }
            }
        }

        #endregion
    }
}
