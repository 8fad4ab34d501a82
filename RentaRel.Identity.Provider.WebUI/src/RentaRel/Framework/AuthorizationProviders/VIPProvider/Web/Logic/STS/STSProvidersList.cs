/*
 * Creates the claim providers configured for an application. The names come from ProvidersForApp,
 * keyed by the application id as a string, and each name is instantiated by reflection from the
 * executing assembly. A new instance of each provider is created on every call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Config;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;
using RentaRel.Identity.Provider.WebUI.MAIS.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

public static class STSProvidersList
{
	public static IList<IClaimProvider> GetProvidersList(int a_AppId)
	{
		List<IClaimProvider> list = new List<IClaimProvider>();
		var providers = ProvidersForApp.SoleInstance.GetProviderList(a_AppId.ToString());
		var asem = Assembly.GetExecutingAssembly();
		foreach (string providerName in providers)
		{
			IClaimProvider tmp_prov;
			// CreateInstance needs a full type name in this assembly and a public parameterless
			// constructor; an unknown name gives null, and a type not implementing IClaimProvider
			// becomes null through the cast.
			tmp_prov = asem.CreateInstance(providerName) as IClaimProvider;
			if (tmp_prov == null)
				throw new NotSupportedException(STSRes.NotImplementedInterfaceByProvider);
			list.Add(tmp_prov);
		}

		return list;
	}
}
