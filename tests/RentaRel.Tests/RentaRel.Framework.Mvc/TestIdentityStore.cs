/*
 * Keeps ASP.NET Identity store data in memory so the user, sign-in and role managers can run in
 * tests. Users map to a Record holding the password hash, lockout data, roles and logins; roles
 * sit in a separate list. Most methods index the user dictionary directly and throw
 * KeyNotFoundException for a user with no record. Only CreateAsync, SetPasswordHashAsync and
 * SetLockoutEnabledAsync add a missing record, so calls the manager makes before CreateAsync still
 * find one. Update methods do nothing because the managers change the same objects the store
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using RentaRel.Framework.Authorization.Providers.Base;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  /// <summary>
  /// An identity provider's store kept in memory: users with password hashes, lockout data, roles
  /// and external logins; roles with their provider.
  /// </summary>
  internal sealed class TestIdentityStore : IUserPasswordStore<BaseIdentityUser, string>, IUserLockoutStore<BaseIdentityUser, string>,
    IUserRoleStore<BaseIdentityUser, string>, IUserLoginStore<BaseIdentityUser, string>, IUserStore<BaseIdentityUser>, IRoleStore<BaseIdentityRole, string>
  {
    private sealed class Record
    {
      public string PasswordHash;
      public bool LockoutEnabled;
      public int AccessFailedCount;
      /// <summary>
      /// Left at default(DateTimeOffset) until the manager sets a lockout end.
      /// </summary>
      public DateTimeOffset LockoutEnd;
      public readonly List<string> Roles = new List<string>();
      public readonly List<UserLoginInfo> Logins = new List<UserLoginInfo>();
    }

    /// <summary>
    /// Keyed by the user object, so by-object lookups need an instance that the user type's
    /// equality treats as this key. Lookups by id, name or login instead scan every entry.
    /// </summary>
    private readonly Dictionary<BaseIdentityUser, Record> m_users = new Dictionary<BaseIdentityUser, Record>();
    private readonly List<BaseIdentityRole> m_roles = new List<BaseIdentityRole>();

    /// <summary>
    /// Each member must already have a record, or the indexer throws.
    /// </summary>
    public void AddRole(string a_name, string a_provider, params BaseIdentityUser[] a_members)
    {
      m_roles.Add(new BaseIdentityRole { Id = a_name, Name = a_name, RoleProvider = a_provider });
      foreach (var member in a_members)
        m_users[member].Roles.Add(a_name);
    }

    public void AddLogin(BaseIdentityUser a_user, UserLoginInfo a_login) => m_users[a_user].Logins.Add(a_login);

    private Record Get(BaseIdentityUser a_user) => m_users[a_user];

    public Task CreateAsync(BaseIdentityUser a_user)
    {
      // Creating an existing user keeps its record, so a hash stored earlier by
      // SetPasswordHashAsync is not lost.
      if (!m_users.ContainsKey(a_user))
        m_users[a_user] = new Record();
      return Task.CompletedTask;
    }

    public Task UpdateAsync(BaseIdentityUser a_user) => Task.CompletedTask;
    public Task DeleteAsync(BaseIdentityUser a_user) => Task.FromResult(m_users.Remove(a_user));
    public Task<BaseIdentityUser> FindByIdAsync(string a_userId) => Task.FromResult(m_users.Keys.FirstOrDefault(a_user => a_user.Id == a_userId));
    /// <summary>
    /// The name lookup ignores case and returns the first match, or null when nothing matches.
    /// </summary>
    public Task<BaseIdentityUser> FindByNameAsync(string a_userName) =>
      Task.FromResult(m_users.Keys.FirstOrDefault(a_user => string.Equals(a_user.UserName, a_userName, StringComparison.OrdinalIgnoreCase)));

    public Task SetPasswordHashAsync(BaseIdentityUser a_user, string a_passwordHash)
    {
      if (!m_users.ContainsKey(a_user))
        m_users[a_user] = new Record();
      Get(a_user).PasswordHash = a_passwordHash;
      return Task.CompletedTask;
    }

    public Task<string> GetPasswordHashAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).PasswordHash);
    /// <summary>
    /// Reports no password while the hash is still null.
    /// </summary>
    public Task<bool> HasPasswordAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).PasswordHash != null);
    public Task<DateTimeOffset> GetLockoutEndDateAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).LockoutEnd);

    public Task SetLockoutEndDateAsync(BaseIdentityUser a_user, DateTimeOffset a_lockoutEnd)
    {
      Get(a_user).LockoutEnd = a_lockoutEnd;
      return Task.CompletedTask;
    }

    /// <summary>
    /// Pre-increment returns the new count, so the first failure returns 1.
    /// </summary>
    public Task<int> IncrementAccessFailedCountAsync(BaseIdentityUser a_user) => Task.FromResult(++Get(a_user).AccessFailedCount);

    public Task ResetAccessFailedCountAsync(BaseIdentityUser a_user)
    {
      Get(a_user).AccessFailedCount = 0;
      return Task.CompletedTask;
    }

    public Task<int> GetAccessFailedCountAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).AccessFailedCount);
    public Task<bool> GetLockoutEnabledAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).LockoutEnabled);

    public Task SetLockoutEnabledAsync(BaseIdentityUser a_user, bool a_enabled)
    {
      if (!m_users.ContainsKey(a_user))
        m_users[a_user] = new Record();
      Get(a_user).LockoutEnabled = a_enabled;
      return Task.CompletedTask;
    }

    public Task AddToRoleAsync(BaseIdentityUser a_user, string a_roleName)
    {
      Get(a_user).Roles.Add(a_roleName);
      return Task.CompletedTask;
    }

    public Task RemoveFromRoleAsync(BaseIdentityUser a_user, string a_roleName) => Task.FromResult(Get(a_user).Roles.Remove(a_roleName));
    public Task<IList<string>> GetRolesAsync(BaseIdentityUser a_user) => Task.FromResult<IList<string>>(Get(a_user).Roles.ToList());
    public Task<bool> IsInRoleAsync(BaseIdentityUser a_user, string a_roleName) => Task.FromResult(Get(a_user).Roles.Contains(a_roleName));
    /// <summary>
    /// Unlike the other members, this runs the work on the thread pool rather than synchronously.
    /// </summary>
    public Task AddLoginAsync(BaseIdentityUser a_user, UserLoginInfo a_login) => Task.Run(() => AddLogin(a_user, a_login));
    public Task RemoveLoginAsync(BaseIdentityUser a_user, UserLoginInfo a_login) => Task.FromResult(Get(a_user).Logins.Remove(a_login));
    public Task<IList<UserLoginInfo>> GetLoginsAsync(BaseIdentityUser a_user) => Task.FromResult<IList<UserLoginInfo>>(Get(a_user).Logins.ToList());

    /// <summary>
    /// With no match, FirstOrDefault yields a default pair whose Key is null, so the result is
    /// null.
    /// </summary>
    public Task<BaseIdentityUser> FindAsync(UserLoginInfo a_login) =>
      Task.FromResult(m_users.FirstOrDefault(a_pair => a_pair.Value.Logins.Any(a_item => a_item.LoginProvider == a_login.LoginProvider && a_item.ProviderKey == a_login.ProviderKey)).Key);

    /// <summary>
    /// The role members are explicit because FindByIdAsync and FindByNameAsync take the same string
    /// parameter as the user versions and differ only in return type. Callers reach them through
    /// IRoleStore, as RoleManager does.
    /// </summary>
    Task IRoleStore<BaseIdentityRole, string>.CreateAsync(BaseIdentityRole a_role)
    {
      m_roles.Add(a_role);
      return Task.CompletedTask;
    }

    Task IRoleStore<BaseIdentityRole, string>.UpdateAsync(BaseIdentityRole a_role) => Task.CompletedTask;
    Task IRoleStore<BaseIdentityRole, string>.DeleteAsync(BaseIdentityRole a_role) => Task.FromResult(m_roles.Remove(a_role));
    Task<BaseIdentityRole> IRoleStore<BaseIdentityRole, string>.FindByIdAsync(string a_roleId) => Task.FromResult(m_roles.FirstOrDefault(a_role => a_role.Id == a_roleId));
    /// <summary>
    /// Role names compare case-sensitively, unlike user names.
    /// </summary>
    Task<BaseIdentityRole> IRoleStore<BaseIdentityRole, string>.FindByNameAsync(string a_roleName) => Task.FromResult(m_roles.FirstOrDefault(a_role => a_role.Name == a_roleName));

    /// <summary>
    /// Nothing to release; the data lives only in the two collections.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
