/*
 * Returns the user name text before the first semicolon, so "abc;def" gives "abc"; a null user or
 * name gives null.
 */
using System.Web.Security;

namespace RentaRel.Framework.AuthorizationProviders
{
  public class CommonCustomUsername : ICustomUsername
  {
    #region ICustomUsername Members
    public string GetCustomUsername(MembershipUser a_user)
    {
      return a_user?.UserName?.Split(';')[0];
    }
    #endregion
  }
}
