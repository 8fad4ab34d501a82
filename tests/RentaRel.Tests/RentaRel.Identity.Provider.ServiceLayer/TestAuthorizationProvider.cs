using System.Security.Principal;
using System.Threading;
using RentaRel.Framework.AuthorizationProviders;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The authorization provider of the tests: the current user is the thread's principal (the web site's provider
  /// reads it from the HTTP session, which a test has not). Log-on actions are not used by the back end.
  /// </summary>
  public class TestAuthorizationProvider : IAuthorizationProvider
  {
    public bool ShowSimpleLogOnMessage { get; set; }
    public bool AllowEmptyPassword { get; set; }
    public bool LogOnAction() => false;
    public bool LogOnAction(string a_userName) => false;
    public void LogOffAction() { }
    public bool ChangePasswordAction(string a_userName) => false;
    public IPrincipal CurrentUser => Thread.CurrentPrincipal;
    public IUserCredentials CurrentCredentials => null;
  }
}
