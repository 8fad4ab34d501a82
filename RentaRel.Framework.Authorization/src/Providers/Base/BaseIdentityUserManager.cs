using System;
using Microsoft.AspNet.Identity;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// The user manager of the framework's users: lockout on by default, with the configured number of attempts and
  /// duration, and identities made by <see cref="BaseIdentityClaimsFactory"/>.
  /// </summary>
  public class BaseIdentityUserManager : UserManager<BaseIdentityUser>
  {
    /// <summary>
    /// Failed password checks after which an account is locked out.
    /// </summary>
    public static int FailedAccessAttempts => AuthorizationProviderSettings.FailedAccessAttempts;

    /// <summary>
    /// How long a lockout lasts.
    /// </summary>
    public static TimeSpan LockoutTimeSpan => AuthorizationProviderSettings.LockoutTimeSpan;

    public BaseIdentityUserManager(IUserStore<BaseIdentityUser> a_store) : base(a_store)
    {
      UserLockoutEnabledByDefault = true;
      MaxFailedAccessAttemptsBeforeLockout = FailedAccessAttempts;
      DefaultAccountLockoutTimeSpan = LockoutTimeSpan;
      ClaimsIdentityFactory = new BaseIdentityClaimsFactory();
    }
  }
}
