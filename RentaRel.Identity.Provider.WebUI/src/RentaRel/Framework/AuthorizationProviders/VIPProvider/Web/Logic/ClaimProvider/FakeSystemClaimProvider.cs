/*
 * Returns two fixed claims on every call, ignoring all arguments; unlike FakeProvider it also
 * derives from ProviderBase, like the real providers.
 */
using System.Collections.Generic;
using System.Configuration.Provider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

public class FakeSystemClaimProvider : ProviderBase, IClaimProvider
{
	public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_AccountLogOn, int? a_nProfileId)
	{
		return new List<AttributeClaim>()
		{
			new AttributeClaim("Nazwa systemu", new List<string>() { "MGT" }),
			new AttributeClaim("Uprawnienia", new List<string>() { "uprawnienie1", "uprawnienie2" }),
		};
	}
}
