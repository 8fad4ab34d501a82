/*
 * Maps a MembershipUser to the name the composite membership provider uses to drop duplicates.
 */
using System.Web.Security;

namespace RentaRel.Framework.AuthorizationProviders
{
  public interface ICustomUsername
  {
    string GetCustomUsername(MembershipUser a_user);
  }
}
