// Part of the xsp4 stand-in: ASP.NET on .NET keeps a request's valid session id when the session
// store holds nothing for it (a session that stored nothing yet, or an id set by the application);
// Mono's session module makes a new id instead, so a session would change its id on every request
// until it holds data. A site configures this manager to get .NET's behaviour:
//   <sessionState sessionIDManagerType="Xsp4.ReusingSessionIDManager, xsp4" />
using System.Web;
using System.Web.SessionState;

namespace Xsp4 {
  public class ReusingSessionIDManager : SessionIDManager {
    public override string CreateSessionID(HttpContext a_context) {
      string current = null;
      try {
        current = GetSessionID(a_context);
      }
      catch (HttpException) {
        // An invalid id in the request: a new one is made.
      }
      return current ?? base.CreateSessionID(a_context);
    }
  }
}
