using System;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.External.IUserInfo;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace RentaRel.Tests.VipImpl
{
  /// <summary>
  /// A page of the relying application that reports, as "key=value" lines, the user that the
  /// session, the authorization provider, the request and the thread see.
  /// </summary>
  public class WhoAmIHandler : IHttpHandler, IRequiresSessionState
  {
    public bool IsReusable => false;

    public void ProcessRequest(HttpContext a_context)
    {
      object sessionUser = a_context.Session["USER_INFO"];
      var user = AuthorizationProviderFactory.CurrentUser as UserInfo;
      var info = new VIPUserInfo();
      var lines = new StringBuilder();
      lines.AppendLine("sessionUser=" + (sessionUser?.GetType().Name ?? "none"));
      lines.AppendLine("factoryIsSessionUser=" + ReferenceEquals(AuthorizationProviderFactory.CurrentUser, sessionUser));
      lines.AppendLine("providerIsSessionUser=" + ReferenceEquals(AuthorizationProviderFactory.AuthorizationProvider.CurrentUser, sessionUser));
      lines.AppendLine("threadIsSessionUser=" + ReferenceEquals(Thread.CurrentPrincipal, sessionUser));
      lines.AppendLine("contextIsSessionUser=" + ReferenceEquals(a_context.User, sessionUser));
      lines.AppendLine("threadIsRequestUser=" + ReferenceEquals(Thread.CurrentPrincipal, a_context.User));
      if(user != null)
      {
        lines.AppendLine("isValid=" + user.IsValid);
        lines.AppendLine("inRoleB=" + user.IsInRole("ROLE_B"));
        lines.AppendLine("inRoleX=" + user.IsInRole("ROLE_X"));
        lines.AppendLine("threadInRoleA=" + Thread.CurrentPrincipal.IsInRole("ROLE_A"));
        lines.AppendLine("account=" + user.AccountInfo.Id + "|" + user.AccountInfo.Name + "|" + user.AccountInfo.UserAccount.City);
        lines.AppendLine("unit=" + user.UnitInfo.Id + "|" + user.UnitInfo.Name + "|" + user.UnitInfo.PrimaryId + "|" + user.UnitInfo.UniqueId);
        lines.AppendLine("profile=" + user.ProfileInfo.Id);
        lines.AppendLine("userInfo=" + info.AccountId + "|" + info.AccountName + "|" + info.FirstName + "|" + info.LastName);
      }
      a_context.Response.Write(lines.ToString());
    }
  }

  /// <summary>
  /// A page whose code demands a right the user lacks.
  /// </summary>
  public class SecuredHandler : IHttpHandler, IRequiresSessionState
  {
    public bool IsReusable => false;

    public void ProcessRequest(HttpContext a_context)
    {
      throw new SecurityException("Brak uprawnień");
    }
  }

  /// <summary>
  /// The application's error page: the last exception stored for the application, shown by the
  /// VExceptionHandler control in a form.
  /// </summary>
  public class ErrorPage : Page, IRequiresSessionState
  {
    protected override void OnPreInit(EventArgs e)
    {
      Application["LastException"] = new InvalidOperationException("Nie można zapisać <dokumentu>");
      var form = new HtmlForm { ID = "form" };
      form.Controls.Add(new VExceptionHandler.ExceptionHandler { ID = "m_ctlError" });
      Controls.Add(form);
      base.OnPreInit(e);
    }
  }

  /// <summary>
  /// Runs the code SiteHost.Run hands over, inside an ordinary request with session state.
  /// </summary>
  public class RunHandler : IHttpHandler, IRequiresSessionState
  {
    public bool IsReusable => false;

    public void ProcessRequest(HttpContext a_context)
    {
      a_context.Response.Write(SiteHost.Sm_run(a_context, SiteHost.Sm_argument));
    }
  }
}
