// Stand-in for ASP.NET Identity's helper extensions (package Microsoft.AspNet.Identity.Core, not
// served): blocking forms of the manager calls and claim readers on an identity.
using System;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity {
  public static class UserManagerExtensions {
    /// <summary>
    /// Blocking form of FindByNameAsync.
    /// </summary>
    public static TUser FindByName<TUser, TKey>(this UserManager<TUser, TKey> a_manager, string a_userName)
      where TUser : class, IUser<TKey> where TKey : IEquatable<TKey> {
      if (a_manager == null)
        throw new ArgumentNullException(nameof(a_manager));
      return Task.Run(() => a_manager.FindByNameAsync(a_userName)).GetAwaiter().GetResult();
    }
  }

  public static class IdentityExtensions {
    /// <summary>
    /// The user id held by the identity's NameIdentifier claim, or null.
    /// </summary>
    public static string GetUserId(this IIdentity a_identity) {
      if (a_identity == null)
        throw new ArgumentNullException(nameof(a_identity));
      return (a_identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
    }

    /// <summary>
    /// The user name held by the identity's name claim, or null.
    /// </summary>
    public static string GetUserName(this IIdentity a_identity) {
      if (a_identity == null)
        throw new ArgumentNullException(nameof(a_identity));
      return (a_identity as ClaimsIdentity)?.FindFirst(((ClaimsIdentity)a_identity).NameClaimType)?.Value;
    }
  }
}
