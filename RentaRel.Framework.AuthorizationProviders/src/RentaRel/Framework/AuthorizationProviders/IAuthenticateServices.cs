/*
 * Contract for password checks, which also report through an out flag whether a password change is
 * required, for principal lookup, and for password changes.
 */
using System.Collections.Generic;
using System.Security.Principal;

namespace RentaRel.Framework.AuthorizationProviders
{
  public interface IAuthenticateServices
  {
    bool Authenticate(string a_username, string a_password, out bool a_changePasswordObligatory);
    IPrincipal GetPrincipal(string a_username);
    bool ChangePassword(string a_username, string a_oldPassword, string a_newPassword, IList<string> a_errorMessages);
  }
}
