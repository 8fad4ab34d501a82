/*
 * Static facade over one IAuthorizationProvider that ObjectBuilder resolves when the class is
 * first used. Log-on, log-off, password-change actions and current-user queries are forwarded to
 * it. The two flag properties write through to that shared instance, so setting them affects every
 * caller in the process.
 */
using System.Security.Principal;

namespace RentaRel.Framework.AuthorizationProviders
{
  public static class AuthorizationProviderFactory
  {
    #region Static methods

    private static readonly IAuthorizationProvider m_authorizationProvider = ObjectBuilder.GetInstance<IAuthorizationProvider>();

    public static IAuthorizationProvider AuthorizationProvider
    {
      get { return m_authorizationProvider; }
    }

    public static bool ShowSimpleLogOnMessage
    {
      get { return m_authorizationProvider.ShowSimpleLogOnMessage; }
      set { m_authorizationProvider.ShowSimpleLogOnMessage = value; }
    }

    public static bool AllowEmptyPassword
    {
      get { return m_authorizationProvider.AllowEmptyPassword; }
      set { m_authorizationProvider.AllowEmptyPassword = value; }
    }

    public static bool PerformLogOn()
    {
      return m_authorizationProvider.LogOnAction();
    }

    public static bool PerformLogOn(string a_userName)
    {
      return m_authorizationProvider.LogOnAction(a_userName);
    }

    public static void PerformLogOff()
    {
      m_authorizationProvider.LogOffAction();
    }

    public static bool PerformChangePassword(string a_userName)
    {
      return m_authorizationProvider.ChangePasswordAction(a_userName);
    }

    /// <summary>
    /// Read from the provider on each access, so it reflects the provider's state after the latest
    /// log-on or log-off.
    /// </summary>
    public static IPrincipal CurrentUser
    {
      get { return m_authorizationProvider.CurrentUser; }
    }

    public static IUserCredentials CurrentCredentials
    {
      get { return m_authorizationProvider.CurrentCredentials; }
    }

    #endregion
  }
}
