using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

/// <summary>
/// A source of claims for one application, chosen by type name in ProvidersForApp.
/// </summary>
public interface IClaimProvider
{
	IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_UserLogOn, int? a_nProfileId);
}

/// <summary>
/// Marks claim providers meant for system accounts.
/// </summary>
public interface ISystemClaimProvider
{
}
