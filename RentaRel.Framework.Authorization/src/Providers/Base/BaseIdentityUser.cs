using Microsoft.AspNet.Identity;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// A user as an identity provider's store hands it to ASP.NET Identity.
  /// </summary>
  public class BaseIdentityUser : IUser<string>
  {
    public string Id { get; set; }

    public string UserName { get; set; }

    /// <summary>
    /// Name of the provider (store) the account comes from.
    /// </summary>
    public string ProviderName { get; set; }

    /// <summary>
    /// Set by the store when the user's password is one of the commonly used passwords.
    /// </summary>
    public bool HasCommonPassword { get; set; }

    /// <summary>
    /// The store's reason for the last refused sign-in, shown instead of the generic message; null when it has none.
    /// </summary>
    public string LastFailureLoggingMessage { get; set; }
  }
}
