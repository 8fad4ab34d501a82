/*
 * Carries one warning and one info message through the session so they are shown on a later
 * request. ShowWarning and ShowInfo store the text and flag the current request in
 * HttpContext.Items. DisplayMessages, running on a request without that flag, passes each stored
 * text to UserMessage and clears it. A new message under the same key replaces one that has not
 * been shown yet.
 */
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Common.Web.CrossSiteUserMessage
{
    public static class CrossSiteUserMessage
    {
        #region Constants

        public const string SESSION_KEY = "CROSS_SITE_USER_MESSAGE";
        /// <summary>
        /// Nazwa pola sesji mieszcz¹cego wiadomosc tekstowa bez specyficznych dla wyjatków informacji skladowych
        /// </summary>
        public const string SESSION_KEY_INFO = "CROSS_SITE_USER_MESSAGE_INFO";

        #endregion Constants

        public static void ShowWarning(string a_warning)
        {
            var context = System.Web.HttpContext.Current;
            if (context == null)
                return;

            // Flagging the request makes DisplayMessages skip it, so the text is not consumed by
            // the same request that stored it.
            context.Items[nameof(CrossSiteUserMessage)] = true;
            if (context.Session != null)
            {
                context.Session[SESSION_KEY] = a_warning;
            }
            else
            {
                // Without a session the message cannot be carried over, so it is only written to
                // the log.
                Logger.LogWarning(CommonWeb.SesjaNieZostalaOdnalezionaWystapilNastepujacyBlad0 + a_warning);
            }
        }

        public static void ShowInfo(string a_info)
        {
            var context = System.Web.HttpContext.Current;
            if (context == null)
                return;

            context.Items[nameof(CrossSiteUserMessage)] = true;
            if (context.Session != null)
            {
                context.Session[SESSION_KEY_INFO] = a_info;
            }
            else
            {
                Logger.LogInfo(CommonWeb.SesjaNieZostalaOdnalezionaWystapilNastepujacyBlad0 + a_info);
            }
        }

        public static void DisplayMessages()
        {
            var context = System.Web.HttpContext.Current;
            if (context == null)
                return;
            // Also returns when the handler is an IVbpBasePage with no UserMessages target, which
            // leaves stored messages for a later request.
            if (context.Session == null || (context.CurrentHandler is IVbpBasePage && ((IVbpBasePage)context.CurrentHandler).UserMessages == null))
                return;

            if (context.Items[nameof(CrossSiteUserMessage)] != null)
                return;

            // Each message is cleared right after it is shown, so it is displayed once.
            if (context.Session[SESSION_KEY] != null)
            {
                UserMessage.ShowWarning(context.Session[SESSION_KEY].ToString());
                context.Session[SESSION_KEY] = null;
            }
            if (context.Session[SESSION_KEY_INFO] != null)
            {
                UserMessage.ShowInfo(context.Session[SESSION_KEY_INFO].ToString());
                context.Session[SESSION_KEY_INFO] = null;
            }
        }
    }
}
