/*
 * Writes a client-sent message to the server log at the level named in the request. The logLevel
 * parameter picks one of five shared BaseLogState objects; the logMessage parameter is decoded,
 * reduced to an allowed set of characters, and logged by the chosen state. A missing or unknown
 * level, or a missing message, throws WebLoggerException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.WebLogger;
using RentaRel.Framework;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.Controls.Handlers {
    /// <summary>
    /// Summary description for WebLogger
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class WebLogger : IHttpHandler {
        /// <summary>
        /// Each run of characters outside word characters, whitespace and . , ( ) - = : ? / %
        /// becomes one underscore; for example "&lt;b&gt;hi&lt;/b&gt;" becomes "_b_hi_/b_".
        /// </summary>
        private static readonly Regex Regex = new Regex(@"[^\w\s\.,()\-=:\?\/%]+", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Słownik przechowujący obsługiwane rodzaje logowania wraz z gotowymi obiektami je realizującymi
        /// </summary>
        private static readonly Dictionary<string, BaseLogState> States;

        /// <summary>
        /// Keys use the default case-sensitive comparer, so "Error" is accepted and "error" is
        /// rejected.
        /// </summary>
        static WebLogger() {
            States = new Dictionary<string, BaseLogState>();
            States[LOGLEVEL_FATAL] = new LogFatalState();
            States[LOGLEVEL_ERROR] = new LogErrorState();
            States[LOGLEVEL_WARNING] = new LogWarningState();
            States[LOGLEVEL_INFO] = new LogInfoState();
            States[LOGLEVEL_DEBUG] = new LogDebugState();
        }

        /// <summary>
        /// Zadeklarowany stan wg. którego zrealizowane zostanie logowanie komunikatu
        /// </summary>
        private BaseLogState m_currentState;

        #region Constants
        private const string LOGLEVEL_FATAL = "Fatal";
        private const string LOGLEVEL_ERROR = "Error";
        private const string LOGLEVEL_WARNING = "Warning";
        private const string LOGLEVEL_INFO = "Info";
        private const string LOGLEVEL_DEBUG = "Debug";
        #endregion Constants

        public void ProcessRequest(HttpContext a_context) {
            string logLevel = a_context.Request.Params.Get("logLevel");
            if (string.IsNullOrEmpty(logLevel))
                throw new WebLoggerException(Resources.Lang.Web.NieZostalPrzekazanyPoziomLogowania);

            // The chosen state is held per instance; with IsReusable false, an instance is not
            // reused across requests.
            if (!States.TryGetValue(logLevel, out m_currentState))
                throw new WebLoggerException(Resources.Lang.Web.PrzekazanyPoziomLogowaniaJestNieprawidlowy);

            string logMessage = a_context.Request.Params.Get("logMessage");

            if (string.IsNullOrEmpty(logMessage))
                throw new WebLoggerException(Resources.Lang.Web.NiePrzekazanoKomunikatuDoLogowania);

            // Z raportu bledu wymaganego przez UODO wynika ze do systemu jest wrzucany skrypt ktory loguje
            logMessage = (HttpUtility.HtmlDecode(HttpUtility.UrlDecode(logMessage) ?? string.Empty));
            // URL decoding runs before HTML decoding, so entities such as &lt; become characters
            // first and are then replaced by Regex.
            logMessage = Regex.Replace(logMessage, "_");
            // Square brackets are outside the allowed set, so a "[JavaScript] " prefix arrives
            // here as "_JavaScript_ " and is restored.
            logMessage = logMessage.Replace("_JavaScript_ ", "[JavaScript] ");

            m_currentState.Log(logMessage);

            // Ends the response right after logging.
            a_context.Response.End();
        }

        public bool IsReusable => false;
    }
}
