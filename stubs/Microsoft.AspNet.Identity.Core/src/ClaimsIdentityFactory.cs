// Stand-in for ASP.NET Identity's claims identity factory (package Microsoft.AspNet.Identity.Core,
// not served): turns a user into the claims identity that sign-in issues.
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity {
  public interface IClaimsIdentityFactory<TUser, TKey> where TUser : class, IUser<TKey> where TKey : IEquatable<TKey> {
    Task<ClaimsIdentity> CreateAsync(UserManager<TUser, TKey> a_manager, TUser a_user, string a_authenticationType);
  }

  /// <summary>
  /// Builds an identity with the user's id, name, security stamp (when stored) and role claims.
  /// </summary>
  public class ClaimsIdentityFactory<TUser, TKey> : IClaimsIdentityFactory<TUser, TKey>
    where TUser : class, IUser<TKey> where TKey : IEquatable<TKey> {
    internal const string IDENTITY_PROVIDER_CLAIM_TYPE = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";
    internal const string DEFAULT_IDENTITY_PROVIDER = "ASP.NET Identity";

    public string RoleClaimType { get; set; } = ClaimsIdentity.DefaultRoleClaimType;
    public string UserNameClaimType { get; set; } = ClaimsIdentity.DefaultNameClaimType;
    public string UserIdClaimType { get; set; } = ClaimTypes.NameIdentifier;
    public string SecurityStampClaimType { get; set; } = "AspNet.Identity.SecurityStamp";

    public virtual async Task<ClaimsIdentity> CreateAsync(UserManager<TUser, TKey> a_manager, TUser a_user, string a_authenticationType) {
      if (a_manager == null)
        throw new ArgumentNullException(nameof(a_manager));
      if (a_user == null)
        throw new ArgumentNullException(nameof(a_user));
      var identity = new ClaimsIdentity(a_authenticationType, UserNameClaimType, RoleClaimType);
      identity.AddClaim(new Claim(UserIdClaimType, ConvertIdToString(a_user.Id), ClaimValueTypes.String));
      identity.AddClaim(new Claim(UserNameClaimType, a_user.UserName, ClaimValueTypes.String));
      identity.AddClaim(new Claim(IDENTITY_PROVIDER_CLAIM_TYPE, DEFAULT_IDENTITY_PROVIDER, ClaimValueTypes.String));
      if (a_manager.SupportsUserSecurityStamp)
        identity.AddClaim(new Claim(SecurityStampClaimType, await a_manager.GetSecurityStampAsync(a_user.Id).ConfigureAwait(false)));
      if (a_manager.SupportsUserRole) {
        foreach (var role in await a_manager.GetRolesAsync(a_user.Id).ConfigureAwait(false))
          identity.AddClaim(new Claim(RoleClaimType, role, ClaimValueTypes.String));
      }
      // The identity ends after the role claims, unlike ASP.NET Identity, whose factory also adds
      // the user's stored claims when the manager supports a claim store.
      return identity;
    }

    public virtual string ConvertIdToString(TKey a_key) {
      if (a_key == null)
        throw new ArgumentNullException(nameof(a_key));
      return a_key.ToString();
    }
  }
}
