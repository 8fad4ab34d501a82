using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// Makes the identity of a signed-in framework user: the standard claims plus the user's provider, the
  /// common-password flag and a thumbprint telling identities made here from others.
  /// </summary>
  public class BaseIdentityClaimsFactory : ClaimsIdentityFactory<BaseIdentityUser, string>
  {
    #region Constants
    /// <summary>
    /// Value of the "IdentityFactoryThumbprint" claim of identities made by this factory.
    /// </summary>
    public const string IdentityFactoryThumbprint = "RentaRel.Framework.Authorization.BaseIdentityClaimsFactory";
    public const string IDENTITY_FACTORY_THUMBPRINT_CLAIM_TYPE = "IdentityFactoryThumbprint";
    #endregion

    public override async Task<ClaimsIdentity> CreateAsync(UserManager<BaseIdentityUser, string> a_manager, BaseIdentityUser a_user, string a_authenticationType)
    {
      var identity = await base.CreateAsync(a_manager, a_user, a_authenticationType).ConfigureAwait(false);
      identity.AddClaim(new Claim(IDENTITY_FACTORY_THUMBPRINT_CLAIM_TYPE, IdentityFactoryThumbprint));
      if (!string.IsNullOrEmpty(a_user.ProviderName))
        identity.AddClaim(new Claim(BaseIdentityPrincipal.USER_PROVIDER_CLAIM_TYPE, a_user.ProviderName));
      if (a_user.HasCommonPassword)
        identity.AddClaim(new Claim(BaseIdentityPrincipal.HAS_COMMON_PASSWORD_CLAIM_TYPE, bool.TrueString, ClaimValueTypes.Boolean));
      return identity;
    }
  }
}
