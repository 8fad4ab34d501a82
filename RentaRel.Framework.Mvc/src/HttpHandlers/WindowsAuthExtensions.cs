using System;
using System.Web;
using System.Web.Configuration;

namespace RentaRel.Framework.Mvc.HttpHandlers
{
    /// <summary>
    /// Windows (IIS integrated) sign-in: the appSettings that switch it on, and the 401 challenge
    /// that makes the browser send its Windows credentials.
    /// </summary>
    public static class WindowsAuthExtensions
    {
        private const string ChallengeRequestedKey = "__WindowsAuthChallengeRequested";

        /// <summary>
        /// Read once. Only "true", in any case, enables Windows sign-in.
        /// </summary>
        public static bool Enabled { get; } = bool.TrueString.Equals(WebConfigurationManager.AppSettings["WINDOWS_AUTHENTICATION"], StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Whether the client should try Windows sign-in without the user asking for it.
        /// </summary>
        public static bool Autologin { get; } = bool.TrueString.Equals(WebConfigurationManager.AppSettings["WINDOWS_AUTHENTICATION_AUTOLOGIN"], StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// With Windows sign-in enabled, a request that asked for a challenge ends as 401 with the
        /// Negotiate and NTLM offers, whatever later steps did to the response.
        /// </summary>
        public static void RegisterWindowsAuthentication(this HttpApplication a_application)
        {
            if (!Enabled)
            {
                return;
            }
            a_application.EndRequest += (a_sender, a_args) =>
            {
                var context = ((HttpApplication)a_sender).Context;
                if (context.Items[ChallengeRequestedKey] == null)
                {
                    return;
                }
                context.Response.ClearContent();
                context.Response.RedirectLocation = null;
                context.Response.StatusCode = 401;
                context.Response.AppendHeader("WWW-Authenticate", "Negotiate");
                context.Response.AppendHeader("WWW-Authenticate", "NTLM");
            };
        }

        /// <summary>
        /// Answers the request with a Windows sign-in challenge (401).
        /// </summary>
        public static void RequestChallenge(HttpContextBase a_context)
        {
            a_context.Items[ChallengeRequestedKey] = true;
            a_context.Response.StatusCode = 401;
        }
    }
}
