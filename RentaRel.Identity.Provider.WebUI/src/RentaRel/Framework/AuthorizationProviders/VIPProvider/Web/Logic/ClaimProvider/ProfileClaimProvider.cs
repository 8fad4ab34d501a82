/*
 * Builds claims from the profile alone by handing the profile id, which may be null, to
 * DefaultProfileWriter; the application id and account login are not used.
 */
using System.Collections.Generic;
using System.Configuration.Provider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Profile;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

public class ProfileClaimProvider : ProviderBase, IClaimProvider
{
	public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_AccountLogOn, int? a_nProfileId)
	{
		return ((IProfileWriter)new DefaultProfileWriter()).GetClaims(a_nProfileId);
	}
}
