/*
 * Supports automatic logout in three ways. It injects a client script that sets up a logout timer
 * with the logout link. It tells user requests apart from background traffic, which covers the
 * logout handler itself, JSON refreshes of Documents.aspx and report viewer keep-alives. It also
 * judges whether a session has been idle for longer than the session timeout plus one minute.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using RentaRel.Framework.Mvc.Helpers;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Web.UserManagement;

public static class UserAutomaticLogoutManager
{
    public static void StartLogoutMonitoring(Page page)
    {
        // The session timeout is in minutes, so 20 minutes gives (20+1)*60 = 1260 s, which reaches
        // the script as 1,260,000 ms.
        var sessionTime = (HttpContext.Current.Session.Timeout + 1) * 60;

        var cmd = "QUAVAZO.Utility.GetTopWindow().ALH.Setup({url:'" + NavigationManager.GenerateElementLink(new LogoutNavigationData { Mode = LogoutMode.Normal }, PopupKind.Workspace) + "'," + $"rTime:{sessionTime * 1000}" + "});";

        JsArgumentsHelper.AddSimpleJs(page, "AutomaticLogoutScript", cmd);
    }

    public static bool IsUserRequest(HttpRequest a_request)
    {
        var path = a_request.Url.AbsolutePath;

        return !(IsAutoLogoutHandler(path)
                 || IsListAutoRefresh(a_request, path)
                 || IsReportKeepAlive(a_request, path)
                );
    }

    public static bool IsSessionTimedOut(string a_sessionId)
    {
        var sessionTime = (HttpContext.Current.Session.Timeout + 1) * 60;
        var lastActivity = SessionHelper.GetLastActivity(a_sessionId);
        // A session with no recorded activity (MinValue) counts as timed out; otherwise idle time
        // is compared in seconds with the same timeout plus one minute.
        return lastActivity == DateTime.MinValue || DateTime.UtcNow.Subtract(lastActivity).TotalSeconds > sessionTime;
    }

    private static bool IsAutoLogoutHandler(string a_path)
    {
        return a_path.Contains("AutomaticLogoutHandler.ashx");
    }

    private static bool IsListAutoRefresh(HttpRequest a_request, string a_path)
    {
        if (!a_path.Contains("Documents.aspx"))
            return false;

        // When AcceptTypes is null, a Documents.aspx request is treated as a user request.
        if (a_request.AcceptTypes == null)
            return false;

        return a_request.AcceptTypes.Contains("application/json");
    }

    private static bool IsReportKeepAlive(HttpRequest a_request, string a_path)
    {
        if (!a_path.Contains("Reserved.ReportViewerWebControl.axd"))
            return false;

        // Only the SessionKeepAlive operation type counts; other report viewer calls are user
        // requests.
        return a_request["OpType"] == "SessionKeepAlive";
    }
}
