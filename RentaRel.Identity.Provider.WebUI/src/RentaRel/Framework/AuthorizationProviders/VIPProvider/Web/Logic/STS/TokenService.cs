/*
 * Turns collected claims into SAML attributes and supplies the issuer name and validity conditions
 * used when the response token is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

public static class TokenService
{
	public static Collection<SamlAttribute> GetSamlAttributes(int a_AppId, string a_UserId, int? a_nProfileId)
	{
		Collection<SamlAttribute> list = new Collection<SamlAttribute>();
		foreach (AttributeClaim attribute in STSClaims.GetAvailableClaims(a_AppId, a_UserId, a_nProfileId))
		{
			list.Add(new SamlAttribute(
				GetAttributeSchemaForName(attribute.Key),
				attribute.Key,
				attribute.Values));
		}

		// When no provider yields a claim, one attribute named EMPTY with the value EMPTY is
		// added, so the list is never empty.
		if (list.Count == 0)
		{
			list.Add(new SamlAttribute(GetAttributeSchemaForName("EMPTY"),
				"EMPTY",
				new List<string>() { "EMPTY" }));
		}

		return list;
	}

	public static string Name
	{
		get { return "VipSTS"; }
	}

	public static SamlConditions GetSamlConditionsForApplication(Uri a_appName)
	{
		// The window runs from 5 minutes before now to 10 hours after now, the same for every
		// application.
		return new SamlConditions(DateTime.UtcNow - TimeSpan.FromMinutes(5),
			DateTime.UtcNow + TimeSpan.FromHours(10));
	}

	private static string GetAttributeSchemaForName(string a_attributeName)
	{
		// Every attribute gets the same namespace, whatever its name.
		return "sampleSchema";
	}
}
