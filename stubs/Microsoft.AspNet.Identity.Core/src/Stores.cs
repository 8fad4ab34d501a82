// Stand-in for ASP.NET Identity's store contracts (package Microsoft.AspNet.Identity.Core, not
// served): the persistence a user or role manager works through; an application supplies them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity {
  public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey> {
    Task CreateAsync(TUser a_user);
    Task UpdateAsync(TUser a_user);
    Task DeleteAsync(TUser a_user);
    Task<TUser> FindByIdAsync(TKey a_userId);
    Task<TUser> FindByNameAsync(string a_userName);
  }

  public interface IUserStore<TUser> : IUserStore<TUser, string> where TUser : class, IUser<string> {
  }

  public interface IUserPasswordStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey> {
    Task SetPasswordHashAsync(TUser a_user, string a_passwordHash);
    Task<string> GetPasswordHashAsync(TUser a_user);
    Task<bool> HasPasswordAsync(TUser a_user);
  }

  public interface IUserRoleStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey> {
    Task AddToRoleAsync(TUser a_user, string a_roleName);
    Task RemoveFromRoleAsync(TUser a_user, string a_roleName);
    Task<IList<string>> GetRolesAsync(TUser a_user);
    Task<bool> IsInRoleAsync(TUser a_user, string a_roleName);
  }

  public interface IUserLoginStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey> {
    Task AddLoginAsync(TUser a_user, UserLoginInfo a_login);
    Task RemoveLoginAsync(TUser a_user, UserLoginInfo a_login);
    Task<IList<UserLoginInfo>> GetLoginsAsync(TUser a_user);
    Task<TUser> FindAsync(UserLoginInfo a_login);
  }

  public interface IUserLockoutStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey> {
    Task<DateTimeOffset> GetLockoutEndDateAsync(TUser a_user);
    Task SetLockoutEndDateAsync(TUser a_user, DateTimeOffset a_lockoutEnd);
    Task<int> IncrementAccessFailedCountAsync(TUser a_user);
    Task ResetAccessFailedCountAsync(TUser a_user);
    Task<int> GetAccessFailedCountAsync(TUser a_user);
    Task<bool> GetLockoutEnabledAsync(TUser a_user);
    Task SetLockoutEnabledAsync(TUser a_user, bool a_enabled);
  }

  public interface IUserSecurityStampStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey> {
    Task SetSecurityStampAsync(TUser a_user, string a_stamp);
    Task<string> GetSecurityStampAsync(TUser a_user);
  }

  public interface IRoleStore<TRole, in TKey> : IDisposable where TRole : IRole<TKey> {
    Task CreateAsync(TRole a_role);
    Task UpdateAsync(TRole a_role);
    Task DeleteAsync(TRole a_role);
    Task<TRole> FindByIdAsync(TKey a_roleId);
    Task<TRole> FindByNameAsync(string a_roleName);
  }

  public interface IQueryableRoleStore<TRole, in TKey> : IRoleStore<TRole, TKey> where TRole : IRole<TKey> {
    IQueryable<TRole> Roles { get; }
  }
}
