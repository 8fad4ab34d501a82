// Stand-in for ASP.NET Identity's sign-in manager (package Microsoft.AspNet.Identity.Owin, not
// served): checks a user's password against the user manager, counts failures toward lockout, and
// signs the user in through the OWIN authentication manager.
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin.Security;

namespace Microsoft.AspNet.Identity.Owin {
  public enum SignInStatus {
    Success,
    LockedOut,
    RequiresVerification,
    Failure
  }

  public class SignInManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey> {
    public SignInManager(UserManager<TUser, TKey> a_userManager, IAuthenticationManager a_authenticationManager) {
      UserManager = a_userManager ?? throw new ArgumentNullException(nameof(a_userManager));
      AuthenticationManager = a_authenticationManager ?? throw new ArgumentNullException(nameof(a_authenticationManager));
    }

    /// <summary>
    /// The authentication type of the identities this manager signs in.
    /// </summary>
    public string AuthenticationType { get; set; } = DefaultAuthenticationTypes.ApplicationCookie;

    public UserManager<TUser, TKey> UserManager { get; set; }

    public IAuthenticationManager AuthenticationManager { get; set; }

    public virtual Task<ClaimsIdentity> CreateUserIdentityAsync(TUser a_user) => UserManager.CreateIdentityAsync(a_user, AuthenticationType);

    /// <summary>
    /// Signs the user in, dropping any external or two-factor sign-in in progress.
    /// </summary>
    /// <param name="a_user">The user.</param>
    /// <param name="a_isPersistent">Whether the sign-in outlives the browser session.</param>
    /// <param name="a_rememberBrowser">Whether the browser is remembered for two-factor sign-in.</param>
    public virtual async Task SignInAsync(TUser a_user, bool a_isPersistent, bool a_rememberBrowser) {
      var identity = await CreateUserIdentityAsync(a_user).ConfigureAwait(false);
      AuthenticationManager.SignOut(DefaultAuthenticationTypes.ExternalCookie, DefaultAuthenticationTypes.TwoFactorCookie);
      var properties = new AuthenticationProperties { IsPersistent = a_isPersistent };
      if (a_rememberBrowser)
        AuthenticationManager.SignIn(properties, identity,
          new ClaimsIdentity(DefaultAuthenticationTypes.TwoFactorRememberBrowserCookie));
      else
        AuthenticationManager.SignIn(properties, identity);
    }

    /// <summary>
    /// Signs in by user name and password.
    /// </summary>
    /// <param name="a_userName">The user name.</param>
    /// <param name="a_password">The password.</param>
    /// <param name="a_isPersistent">Whether the sign-in outlives the browser session.</param>
    /// <param name="a_shouldLockout">Whether a wrong password counts toward lockout.</param>
    public virtual async Task<SignInStatus> PasswordSignInAsync(string a_userName, string a_password, bool a_isPersistent, bool a_shouldLockout) {
      var user = await UserManager.FindByNameAsync(a_userName).ConfigureAwait(false);
      if (user == null)
        return SignInStatus.Failure;
      var lockoutSupported = UserManager.SupportsUserLockout;
      if (lockoutSupported && await UserManager.IsLockedOutAsync(user.Id).ConfigureAwait(false))
        return SignInStatus.LockedOut;
      if (await UserManager.CheckPasswordAsync(user, a_password).ConfigureAwait(false)) {
        if (lockoutSupported)
          await UserManager.ResetAccessFailedCountAsync(user.Id).ConfigureAwait(false);
        await SignInAsync(user, a_isPersistent, false).ConfigureAwait(false);
        return SignInStatus.Success;
      }
      if (a_shouldLockout && lockoutSupported && await UserManager.GetLockoutEnabledAsync(user.Id).ConfigureAwait(false)) {
        await UserManager.AccessFailedAsync(user.Id).ConfigureAwait(false);
        if (await UserManager.IsLockedOutAsync(user.Id).ConfigureAwait(false))
          return SignInStatus.LockedOut;
      }
      return SignInStatus.Failure;
    }

    public void Dispose() {
    }
  }
}
