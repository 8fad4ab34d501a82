/*
 * Sets the culture from the request, then redirects to the element described by the
 * EventArgNavigation kept in session under NAVIGATION_PARAMS. When the session holds no such
 * object, nothing is written.
 */
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.Framework.Mvc.Localization;

namespace RentaRel.BusinessPlatform.Web.Controls.Handlers {
    public class NavigationHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Navigate is private and static, so the lookup needs NonPublic and Static.
        /// </summary>
        private static readonly MethodInfo m_executeInfo = typeof(NavigationHandler).GetMethod(
            "Navigate", BindingFlags.NonPublic | BindingFlags.Static);

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            LocalizationHelper.SetupCultureInfo(new HttpRequestWrapper(context.Request));
            EventArgNavigation navParams = context.Session["NAVIGATION_PARAMS"] as EventArgNavigation;

            if (navParams != null)
            {
                navParams = (EventArgNavigation)context.Session["NAVIGATION_PARAMS"];
                // Closing Navigate over the object's runtime type makes T the concrete navigation
                // class rather than EventArgNavigation when RedirectToElement is called.
                var method = m_executeInfo.MakeGenericMethod(new[] { navParams.GetType() });
                var parameters = new object[] { navParams, context };
                method.Invoke(null, parameters);
            }
        }

        private static void Navigate<T>(T a_navigationParams, HttpContext a_context)
            where T : EventArgNavigation
        {
            NavigationManager.RedirectToElement(a_navigationParams, a_context, false);
        }
    }
}
