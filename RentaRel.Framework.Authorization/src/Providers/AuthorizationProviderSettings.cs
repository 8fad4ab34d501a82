using System;
using System.Configuration;

namespace RentaRel.Framework.Authorization.Providers
{
  /// <summary>
  /// Account lockout settings of the identity providers, read from appSettings once.
  /// </summary>
  public static class AuthorizationProviderSettings
  {
    #region Constants
    public const string FAILED_ACCESS_ATTEMPTS_KEY = "Authorization.FailedAccessAttempts";
    public const string LOCKOUT_MINUTES_KEY = "Authorization.LockoutMinutes";
    private const int DEFAULT_FAILED_ACCESS_ATTEMPTS = 5;
    private const int DEFAULT_LOCKOUT_MINUTES = 15;
    #endregion

    /// <summary>
    /// Failed password checks after which an account is locked out; a missing or invalid setting gives 5.
    /// </summary>
    public static int FailedAccessAttempts { get; } = ReadPositive(FAILED_ACCESS_ATTEMPTS_KEY, DEFAULT_FAILED_ACCESS_ATTEMPTS);

    /// <summary>
    /// How long a lockout lasts; a missing or invalid setting gives 15 minutes.
    /// </summary>
    public static TimeSpan LockoutTimeSpan { get; } = TimeSpan.FromMinutes(ReadPositive(LOCKOUT_MINUTES_KEY, DEFAULT_LOCKOUT_MINUTES));

    private static int ReadPositive(string a_key, int a_default)
    {
      return int.TryParse(ConfigurationManager.AppSettings[a_key], out var value) && value > 0 ? value : a_default;
    }
  }
}
