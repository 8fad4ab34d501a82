/*
 * Runs every claim provider configured for the application, in list order, and concatenates their
 * claims. Duplicate keys from different providers are kept as separate entries.
 */
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

public static class STSClaims
{
	public static IEnumerable<AttributeClaim> GetAvailableClaims(int a_AppId, string a_UserId, int? a_nProfileId)
	{
		List<AttributeClaim> list = new List<AttributeClaim>();
		IList<IClaimProvider> providers = STSProvidersList.GetProvidersList(a_AppId);
		foreach (IClaimProvider provider in providers)
		{
			foreach (AttributeClaim claim in provider.GetClaims(a_AppId, a_UserId, a_nProfileId))
			{
				list.Add(claim);
			}
		}

		return list;
	}
}
