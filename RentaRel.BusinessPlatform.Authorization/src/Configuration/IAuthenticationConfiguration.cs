using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Authorization.Configuration
{
  /// <summary>
  /// How users sign in to an element of the platform.
  /// </summary>
  public interface IAuthenticationConfiguration : IApplicationConfiguration
  {
    /// <summary>
    /// Whether a failed log-in shows one plain message instead of its reason.
    /// </summary>
    bool ShowSimpleLoginError { get; }

    /// <summary>
    /// Days before a password expires from which the user is told so.
    /// </summary>
    int InformUserExpirePassTime { get; }

    bool AllowEmptyPassword { get; }
  }

  /// <summary>
  /// The authentication settings of a web application.
  /// </summary>
  public interface IAuthenticationWebConfiguration : IAuthenticationConfiguration
  {
  }
}
