/*
 * Adds System.Security.Policy.Url values for the log-on, log-off and password-change applications.
 */
using System.Security.Policy;

namespace RentaRel.Framework.AuthorizationProviders
{
  public interface IAuthorizationProviderExtend : IAuthorizationProvider
  {
    Url LogOnApplicationUrl { get; }
    Url LogOffApplicationUrl { get; }
    Url ChangePasswordApplicationUrl { get; }
  }
}
