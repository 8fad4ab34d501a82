using System.Linq;
using System.Threading.Tasks;

namespace RentaRel.Framework.Authorization.Interfaces
{
  /// <summary>
  /// The role manager of the request, as components outside the web site resolve it.
  /// </summary>
  public interface IRoleManager<TUser, TRole> where TUser : class where TRole : class
  {
    /// <summary>
    /// Whether a role of the given name exists.
    /// </summary>
    Task<bool> RoleExistsAsync(string a_roleName);

    /// <summary>
    /// All roles.
    /// </summary>
    IQueryable<TRole> Roles { get; }
  }
}
