/*
 * Forwards authentication, principal lookup and password changes to one IAuthenticateServices
 * instance, which ObjectBuilder resolves once when the class is first used. Every call goes to
 * that single shared instance.
 */
using System.Collections.Generic;
using System.Security.Principal;

namespace RentaRel.Framework.AuthorizationProviders
{
  public static class AuthenticateServicesFactory
  {
    #region Static methods

    /// <summary>
    /// If resolving the instance throws, every later use of this class throws
    /// TypeInitializationException.
    /// </summary>
    private static readonly IAuthenticateServices m_authenticateServices =
      ObjectBuilder.GetInstance<IAuthenticateServices>();

    public static IAuthenticateServices AuthenticateServices
    {
      get { return m_authenticateServices; }
    }

    public static bool Authenticate(string a_username, string a_password, out bool a_passwordChangeObligatory)
    {
      return m_authenticateServices.Authenticate(a_username, a_password, out a_passwordChangeObligatory);
    }

    public static IPrincipal GetPrincipal(string a_username)
    {
      return m_authenticateServices.GetPrincipal(a_username);
    }

    public static bool ChangePassword(string a_username,
      string a_oldPassword, string a_newPassword, IList<string> a_errorMessages)
    {
      return m_authenticateServices.ChangePassword(a_username, a_oldPassword, a_newPassword, a_errorMessages);
    }

    #endregion
  }
}
