// Stand-in for the platform's identity providers' user and role store (SQL Server-backed, absent
// from the tree): the users and roles of a site listed in App_Data/users.xml, e.g.
//   <users><user name="anna" password="..." provider="Local" roles="SchedulerAdmins;Operators"/></users>
// Passwords are hashed when the file is read; changes (passwords, lockout) live in memory until the
// site stops. The store is registered in ObjectBuilder when the site starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Microsoft.AspNet.Identity;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders.Users;
using RentaRel.Framework.Authorization.Providers.Base;

[assembly: PreApplicationStartMethod(typeof(FileIdentityStore), "Register")]

namespace RentaRel.Framework.AuthorizationProviders.Users {
  public sealed class FileIdentityStore : IUserPasswordStore<BaseIdentityUser, string>, IUserLockoutStore<BaseIdentityUser, string>,
    IUserRoleStore<BaseIdentityUser, string>, IUserSecurityStampStore<BaseIdentityUser, string>, IUserStore<BaseIdentityUser>,
    IRoleStore<BaseIdentityRole, string> {
    private sealed class Record {
      public BaseIdentityUser User;
      public string PasswordHash;
      public string SecurityStamp = Guid.NewGuid().ToString();
      public bool LockoutEnabled = true;
      public int AccessFailedCount;
      public DateTimeOffset LockoutEnd;
      public List<string> Roles = new List<string>();
    }

    private readonly object m_lock = new object();
    private readonly List<Record> m_users = new List<Record>();
    private readonly List<BaseIdentityRole> m_roles = new List<BaseIdentityRole>();

    /// <summary>
    /// Reads the users and roles of a users.xml document.
    /// </summary>
    public FileIdentityStore(XDocument a_document) {
      var hasher = new PasswordHasher();
      foreach (var element in a_document.Root.Elements("user")) {
        var name = (string)element.Attribute("name");
        var provider = (string)element.Attribute("provider") ?? "Local";
        var record = new Record {
          User = new BaseIdentityUser { Id = name, UserName = name, ProviderName = provider },
          PasswordHash = hasher.HashPassword((string)element.Attribute("password") ?? throw new InvalidDataException($"The user {name} has no password."))
        };
        record.Roles.AddRange(((string)element.Attribute("roles") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a_role => a_role.Trim()));
        foreach (var role in record.Roles.Where(a_role => m_roles.All(a_known => a_known.Name != a_role)))
          m_roles.Add(new BaseIdentityRole { Id = role, Name = role, RoleProvider = provider });
        m_users.Add(record);
      }
    }

    /// <summary>
    /// Registers the store of the site's App_Data/users.xml; a site without that file is left as it is.
    /// </summary>
    public static void Register() {
      var file = Path.Combine(HostingEnvironment.MapPath("~/App_Data"), "users.xml");
      if (!File.Exists(file))
        return;
      var store = new FileIdentityStore(XDocument.Load(file));
      ObjectBuilder.RegisterInstance<IUserStore<BaseIdentityUser>>(store);
      ObjectBuilder.RegisterInstance<IRoleStore<BaseIdentityRole, string>>(store);
    }

    private Record Get(BaseIdentityUser a_user) {
      lock (m_lock)
        return m_users.First(a_record => a_record.User.Id == a_user.Id);
    }

    private Task Done(Action a_action) {
      lock (m_lock)
        a_action();
      return Task.CompletedTask;
    }

    public Task CreateAsync(BaseIdentityUser a_user) => Done(() => m_users.Add(new Record { User = a_user }));
    /// <summary>
    /// This stub stores nothing here, unlike a database-backed store, whose update writes the
    /// changed user to its tables; a later lookup finds whatever user object the record already
    /// holds.
    /// </summary>
    public Task UpdateAsync(BaseIdentityUser a_user) => Task.CompletedTask;
    public Task DeleteAsync(BaseIdentityUser a_user) => Done(() => m_users.RemoveAll(a_record => a_record.User.Id == a_user.Id));

    public Task<BaseIdentityUser> FindByIdAsync(string a_userId) {
      lock (m_lock)
        return Task.FromResult(m_users.FirstOrDefault(a_record => a_record.User.Id == a_userId)?.User);
    }

    public Task<BaseIdentityUser> FindByNameAsync(string a_userName) {
      lock (m_lock)
        return Task.FromResult(m_users.FirstOrDefault(a_record => string.Equals(a_record.User.UserName, a_userName, StringComparison.OrdinalIgnoreCase))?.User);
    }

    public Task SetPasswordHashAsync(BaseIdentityUser a_user, string a_passwordHash) => Done(() => Get(a_user).PasswordHash = a_passwordHash);
    public Task<string> GetPasswordHashAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).PasswordHash);
    public Task<bool> HasPasswordAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).PasswordHash != null);
    public Task SetSecurityStampAsync(BaseIdentityUser a_user, string a_stamp) => Done(() => Get(a_user).SecurityStamp = a_stamp);
    public Task<string> GetSecurityStampAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).SecurityStamp);
    public Task<DateTimeOffset> GetLockoutEndDateAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).LockoutEnd);
    public Task SetLockoutEndDateAsync(BaseIdentityUser a_user, DateTimeOffset a_lockoutEnd) => Done(() => Get(a_user).LockoutEnd = a_lockoutEnd);

    public Task<int> IncrementAccessFailedCountAsync(BaseIdentityUser a_user) {
      lock (m_lock)
        return Task.FromResult(++Get(a_user).AccessFailedCount);
    }

    public Task ResetAccessFailedCountAsync(BaseIdentityUser a_user) => Done(() => Get(a_user).AccessFailedCount = 0);
    public Task<int> GetAccessFailedCountAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).AccessFailedCount);
    public Task<bool> GetLockoutEnabledAsync(BaseIdentityUser a_user) => Task.FromResult(Get(a_user).LockoutEnabled);
    public Task SetLockoutEnabledAsync(BaseIdentityUser a_user, bool a_enabled) => Done(() => Get(a_user).LockoutEnabled = a_enabled);
    public Task AddToRoleAsync(BaseIdentityUser a_user, string a_roleName) => Done(() => Get(a_user).Roles.Add(a_roleName));
    public Task RemoveFromRoleAsync(BaseIdentityUser a_user, string a_roleName) => Done(() => Get(a_user).Roles.Remove(a_roleName));

    public Task<IList<string>> GetRolesAsync(BaseIdentityUser a_user) {
      lock (m_lock)
        return Task.FromResult<IList<string>>(Get(a_user).Roles.ToList());
    }

    public Task<bool> IsInRoleAsync(BaseIdentityUser a_user, string a_roleName) => Task.FromResult(Get(a_user).Roles.Contains(a_roleName));

    Task IRoleStore<BaseIdentityRole, string>.CreateAsync(BaseIdentityRole a_role) => Done(() => m_roles.Add(a_role));
    /// <summary>
    /// This stub stores nothing here, unlike a database-backed store, whose update writes the
    /// changed role to its tables; a later lookup finds whatever role object the list already
    /// holds.
    /// </summary>
    Task IRoleStore<BaseIdentityRole, string>.UpdateAsync(BaseIdentityRole a_role) => Task.CompletedTask;
    Task IRoleStore<BaseIdentityRole, string>.DeleteAsync(BaseIdentityRole a_role) => Done(() => m_roles.Remove(a_role));

    Task<BaseIdentityRole> IRoleStore<BaseIdentityRole, string>.FindByIdAsync(string a_roleId) {
      lock (m_lock)
        return Task.FromResult(m_roles.FirstOrDefault(a_role => a_role.Id == a_roleId));
    }

    Task<BaseIdentityRole> IRoleStore<BaseIdentityRole, string>.FindByNameAsync(string a_roleName) {
      lock (m_lock)
        return Task.FromResult(m_roles.FirstOrDefault(a_role => a_role.Name == a_roleName));
    }

    public void Dispose() {
      // The store outlives the managers of each request.
    }
  }
}
