using System;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using RentaRel.Framework.Authorization.Interfaces;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// The user manager of the framework's users: lockout on by default, with the configured number of attempts and
  /// duration, and identities made by <see cref="BaseIdentityClaimsFactory"/>.
  /// </summary>
  public class BaseIdentityUserManager : UserManager<BaseIdentityUser>, IUserManager<BaseIdentityUser>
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

    /// <summary>
    /// The manager of a request, over the user store that the identity providers register.
    /// </summary>
    public static UserManager<BaseIdentityUser> Create(IdentityFactoryOptions<UserManager<BaseIdentityUser>> a_options, IOwinContext a_context)
    {
      return new BaseIdentityUserManager(ObjectBuilder.GetInstance<IUserStore<BaseIdentityUser>>());
    }
  }
}
