// Stand-in for ASP.NET Identity's UserManager (package Microsoft.AspNet.Identity.Core, not
// served): user operations over an IUserStore, with password hashing and lockout counting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity {
  /// <summary>
  /// Works with users through a store; the features a store does not implement throw NotSupportedException.
  /// </summary>
  public class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey> {
    private bool m_disposed;

    public UserManager(IUserStore<TUser, TKey> a_store) {
      Store = a_store ?? throw new ArgumentNullException(nameof(a_store));
      PasswordHasher = new PasswordHasher();
      ClaimsIdentityFactory = new ClaimsIdentityFactory<TUser, TKey>();
    }

    #region Properties

    protected internal IUserStore<TUser, TKey> Store { get; set; }

    public IPasswordHasher PasswordHasher { get; set; }

    public IClaimsIdentityFactory<TUser, TKey> ClaimsIdentityFactory { get; set; }

    /// <summary>
    /// Whether new users have lockout enabled.
    /// </summary>
    public bool UserLockoutEnabledByDefault { get; set; }

    /// <summary>
    /// Failed password checks after which a user with lockout enabled is locked out.
    /// </summary>
    public int MaxFailedAccessAttemptsBeforeLockout { get; set; }

    /// <summary>
    /// How long a lockout lasts.
    /// </summary>
    public TimeSpan DefaultAccountLockoutTimeSpan { get; set; } = TimeSpan.Zero;

    public virtual bool SupportsUserPassword => Store is IUserPasswordStore<TUser, TKey>;
    public virtual bool SupportsUserRole => Store is IUserRoleStore<TUser, TKey>;
    public virtual bool SupportsUserLogin => Store is IUserLoginStore<TUser, TKey>;
    public virtual bool SupportsUserLockout => Store is IUserLockoutStore<TUser, TKey>;
    public virtual bool SupportsUserSecurityStamp => Store is IUserSecurityStampStore<TUser, TKey>;

    #endregion

    #region Users

    public virtual Task<TUser> FindByIdAsync(TKey a_userId) {
      ThrowIfDisposed();
      return Store.FindByIdAsync(a_userId);
    }

    public virtual Task<TUser> FindByNameAsync(string a_userName) {
      ThrowIfDisposed();
      if (a_userName == null)
        throw new ArgumentNullException(nameof(a_userName));
      return Store.FindByNameAsync(a_userName);
    }

    /// <summary>
    /// Finds the user linked to an external login.
    /// </summary>
    public virtual Task<TUser> FindAsync(UserLoginInfo a_login) {
      ThrowIfDisposed();
      return GetLoginStore().FindAsync(a_login ?? throw new ArgumentNullException(nameof(a_login)));
    }

    /// <summary>
    /// Finds the user by name and returns it only when the password matches.
    /// </summary>
    public virtual async Task<TUser> FindAsync(string a_userName, string a_password) {
      var user = await FindByNameAsync(a_userName).ConfigureAwait(false);
      return user != null && await CheckPasswordAsync(user, a_password).ConfigureAwait(false) ? user : null;
    }

    /// <summary>
    /// This stub returns Success without validating the user and without giving the new user a
    /// security stamp. ASP.NET Identity's CreateAsync runs its UserValidator first, which checks
    /// the name's format and uniqueness, and returns a failed result when that check fails. It also
    /// sets a new security stamp when the store supports stamps.
    /// </summary>
    public virtual async Task<IdentityResult> CreateAsync(TUser a_user) {
      ThrowIfDisposed();
      if (a_user == null)
        throw new ArgumentNullException(nameof(a_user));
      if (SupportsUserLockout && UserLockoutEnabledByDefault)
        await GetLockoutStore().SetLockoutEnabledAsync(a_user, true).ConfigureAwait(false);
      await Store.CreateAsync(a_user).ConfigureAwait(false);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> CreateAsync(TUser a_user, string a_password) {
      ThrowIfDisposed();
      if (a_password == null)
        throw new ArgumentNullException(nameof(a_password));
      // The password is hashed and stored with no PasswordValidator check. ASP.NET Identity
      // returns a failed result here when its password validator rejects the password.
      await GetPasswordStore().SetPasswordHashAsync(a_user, PasswordHasher.HashPassword(a_password)).ConfigureAwait(false);
      return await CreateAsync(a_user).ConfigureAwait(false);
    }

    public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser a_user, string a_authenticationType) {
      ThrowIfDisposed();
      return await ClaimsIdentityFactory.CreateAsync(this, a_user, a_authenticationType).ConfigureAwait(false);
    }

    #endregion

    #region Passwords

    public virtual async Task<bool> CheckPasswordAsync(TUser a_user, string a_password) {
      ThrowIfDisposed();
      if (a_user == null)
        return false;
      var hash = await GetPasswordStore().GetPasswordHashAsync(a_user).ConfigureAwait(false);
      return PasswordHasher.VerifyHashedPassword(hash, a_password) != PasswordVerificationResult.Failed;
    }

    /// <summary>
    /// Replaces the password when the current one matches.
    /// </summary>
    public virtual async Task<IdentityResult> ChangePasswordAsync(TKey a_userId, string a_currentPassword, string a_newPassword) {
      ThrowIfDisposed();
      var user = await FindUserOrThrow(a_userId).ConfigureAwait(false);
      if (!await CheckPasswordAsync(user, a_currentPassword).ConfigureAwait(false))
        return IdentityResult.Failed("Incorrect password.");
      // The new password is stored without validation, unlike ASP.NET Identity, which checks it
      // with its PasswordValidator before storing the hash.
      await GetPasswordStore().SetPasswordHashAsync(user, PasswordHasher.HashPassword(a_newPassword)).ConfigureAwait(false);
      if (SupportsUserSecurityStamp)
        await GetSecurityStampStore().SetSecurityStampAsync(user, Guid.NewGuid().ToString()).ConfigureAwait(false);
      await Store.UpdateAsync(user).ConfigureAwait(false);
      return IdentityResult.Success;
    }

    public virtual async Task<string> GetSecurityStampAsync(TKey a_userId) {
      ThrowIfDisposed();
      return await GetSecurityStampStore().GetSecurityStampAsync(await FindUserOrThrow(a_userId).ConfigureAwait(false)).ConfigureAwait(false);
    }

    #endregion

    #region Roles

    public virtual async Task<IList<string>> GetRolesAsync(TKey a_userId) {
      ThrowIfDisposed();
      var store = Store as IUserRoleStore<TUser, TKey> ?? throw new NotSupportedException("The store does not implement IUserRoleStore.");
      return await store.GetRolesAsync(await FindUserOrThrow(a_userId).ConfigureAwait(false)).ConfigureAwait(false);
    }

    #endregion

    #region Lockout

    public virtual async Task<bool> GetLockoutEnabledAsync(TKey a_userId) {
      ThrowIfDisposed();
      return await GetLockoutStore().GetLockoutEnabledAsync(await FindUserOrThrow(a_userId).ConfigureAwait(false)).ConfigureAwait(false);
    }

    /// <summary>
    /// True while a user with lockout enabled has a lockout end in the future.
    /// </summary>
    public virtual async Task<bool> IsLockedOutAsync(TKey a_userId) {
      ThrowIfDisposed();
      var store = GetLockoutStore();
      var user = await FindUserOrThrow(a_userId).ConfigureAwait(false);
      if (!await store.GetLockoutEnabledAsync(user).ConfigureAwait(false))
        return false;
      return await store.GetLockoutEndDateAsync(user).ConfigureAwait(false) >= DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// Counts a failed access; reaching the maximum locks the user out and resets the count.
    /// </summary>
    public virtual async Task<IdentityResult> AccessFailedAsync(TKey a_userId) {
      ThrowIfDisposed();
      var store = GetLockoutStore();
      var user = await FindUserOrThrow(a_userId).ConfigureAwait(false);
      var count = await store.IncrementAccessFailedCountAsync(user).ConfigureAwait(false);
      if (count >= MaxFailedAccessAttemptsBeforeLockout) {
        await store.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(DefaultAccountLockoutTimeSpan)).ConfigureAwait(false);
        await store.ResetAccessFailedCountAsync(user).ConfigureAwait(false);
      }
      await Store.UpdateAsync(user).ConfigureAwait(false);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> ResetAccessFailedCountAsync(TKey a_userId) {
      ThrowIfDisposed();
      var store = GetLockoutStore();
      var user = await FindUserOrThrow(a_userId).ConfigureAwait(false);
      if (await store.GetAccessFailedCountAsync(user).ConfigureAwait(false) == 0)
        return IdentityResult.Success;
      await store.ResetAccessFailedCountAsync(user).ConfigureAwait(false);
      await Store.UpdateAsync(user).ConfigureAwait(false);
      return IdentityResult.Success;
    }

    #endregion

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool a_disposing) {
      if (a_disposing && !m_disposed)
        Store.Dispose();
      m_disposed = true;
    }

    private void ThrowIfDisposed() {
      if (m_disposed)
        throw new ObjectDisposedException(GetType().Name);
    }

    private async Task<TUser> FindUserOrThrow(TKey a_userId) {
      var user = await FindByIdAsync(a_userId).ConfigureAwait(false);
      return user ?? throw new InvalidOperationException($"UserId not found: {a_userId}.");
    }

    private IUserPasswordStore<TUser, TKey> GetPasswordStore() =>
      Store as IUserPasswordStore<TUser, TKey> ?? throw new NotSupportedException("The store does not implement IUserPasswordStore.");

    private IUserLoginStore<TUser, TKey> GetLoginStore() =>
      Store as IUserLoginStore<TUser, TKey> ?? throw new NotSupportedException("The store does not implement IUserLoginStore.");

    private IUserLockoutStore<TUser, TKey> GetLockoutStore() =>
      Store as IUserLockoutStore<TUser, TKey> ?? throw new NotSupportedException("The store does not implement IUserLockoutStore.");

    private IUserSecurityStampStore<TUser, TKey> GetSecurityStampStore() =>
      Store as IUserSecurityStampStore<TUser, TKey> ?? throw new NotSupportedException("The store does not implement IUserSecurityStampStore.");
  }

  /// <summary>
  /// A user manager for users with string keys.
  /// </summary>
  public class UserManager<TUser> : UserManager<TUser, string> where TUser : class, IUser<string> {
    public UserManager(IUserStore<TUser> a_store) : base(a_store) {
    }
  }

  /// <summary>
  /// Role operations over an IRoleStore.
  /// </summary>
  public class RoleManager<TRole, TKey> : IDisposable where TRole : class, IRole<TKey> where TKey : IEquatable<TKey> {
    public RoleManager(IRoleStore<TRole, TKey> a_store) {
      Store = a_store ?? throw new ArgumentNullException(nameof(a_store));
    }

    protected IRoleStore<TRole, TKey> Store { get; private set; }

    public virtual Task<TRole> FindByIdAsync(TKey a_roleId) => Store.FindByIdAsync(a_roleId);

    public virtual Task<TRole> FindByNameAsync(string a_roleName) =>
      Store.FindByNameAsync(a_roleName ?? throw new ArgumentNullException(nameof(a_roleName)));

    public virtual IQueryable<TRole> Roles =>
      (Store as IQueryableRoleStore<TRole, TKey> ?? throw new NotSupportedException("The store does not implement IQueryableRoleStore.")).Roles;

    public virtual async Task<bool> RoleExistsAsync(string a_roleName) =>
      await FindByNameAsync(a_roleName).ConfigureAwait(false) != null;

    /// <summary>
    /// This stub returns Success once the store call completes. ASP.NET Identity's RoleValidator
    /// returns a failed result for an empty or duplicate role name.
    /// </summary>
    public virtual async Task<IdentityResult> CreateAsync(TRole a_role) {
      await Store.CreateAsync(a_role ?? throw new ArgumentNullException(nameof(a_role))).ConfigureAwait(false);
      return IdentityResult.Success;
    }

    /// <summary>
    /// Every call disposes the store, and no RoleManager method checks for disposal. ASP.NET
    /// Identity disposes the store once and then throws ObjectDisposedException on later use.
    /// </summary>
    public void Dispose() => Store.Dispose();
  }

  /// <summary>
  /// A role manager for roles with string keys.
  /// </summary>
  public class RoleManager<TRole> : RoleManager<TRole, string> where TRole : class, IRole<string> {
    public RoleManager(IRoleStore<TRole, string> a_store) : base(a_store) {
    }
  }
}
