using System.Web;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Framework.Web.Navigation.QueryNavigator
{
  /// <summary>
  /// Tells user sessions apart by the ASP.NET session id.
  /// </summary>
  public class UserSessionIdManager : IUserSessionIdManager
  {
    public string GetUserSessionId(HttpApplication a_App)
    {
      return a_App.Context.Session.SessionID;
    }
  }
}
