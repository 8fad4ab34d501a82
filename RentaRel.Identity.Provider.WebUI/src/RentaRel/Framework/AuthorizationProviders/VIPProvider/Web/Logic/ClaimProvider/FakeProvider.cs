/*
 * Returns the same three fixed attribute claims, one of them with two values, on every call,
 * whatever application, login or profile is passed; no service is called.
 */
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

public class FakeProvider : IClaimProvider
{
	public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_UserLogOn, int? a_nProfileId)
	{
		return new List<AttributeClaim>()
		{
			new AttributeClaim("Prawo wjazdu", new List<string>() { "od południowej strony" }),
			new AttributeClaim("atrKey1", new List<string>() { "atrVal11", "atrVal12" }),
			new AttributeClaim("atrKey2", new List<string>() { "atrVal21", "atrVal22" })
		};
	}
}
