/*
 * Contract for log-on, log-off and password-change actions, two settable flags, and access to the
 * current principal and credentials.
 */
using System.Security.Principal;

namespace RentaRel.Framework.AuthorizationProviders
{
  public interface IAuthorizationProvider
  {
    bool ShowSimpleLogOnMessage { get; set; }
    bool AllowEmptyPassword { get; set; }
    bool LogOnAction();
    bool LogOnAction(string a_userName);
    void LogOffAction();
    bool ChangePasswordAction(string a_userName);
    IPrincipal CurrentUser { get; }
    IUserCredentials CurrentCredentials { get; }
  }
}
