/*
 * Routes external data requests to providers by domain name. RegisterProvider maps each domain a
 * provider supports to that provider. GetData and GetProviderForDomain look up the domain and
 * return null when none is registered.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.FormulaBackend
{
	using System;
    using RentaRel.Framework.Formula;

	using System.Collections.Generic;

	[Serializable]
	public class ExternalDataService : IExternalDataService
	{
		private readonly Dictionary<string, IExternalDataProvider> m_dictProviders = new Dictionary<string, IExternalDataProvider>();

		public object GetData(IServiceProvider a_ServiceProvider, string a_domain, object a_context)
		{
			if (m_dictProviders.ContainsKey(a_domain))
			{
				return m_dictProviders[a_domain].GetData(a_ServiceProvider, a_domain, a_context);
			}
			return null;
		}

		public void RegisterProvider(IExternalDataProvider a_iedpProvider)
		{
			foreach (var sDomain in a_iedpProvider.SupportedDomains)
			{
				// Dictionary.Add throws if the domain is already taken. The domains added before
				// the duplicate stay registered.
				m_dictProviders.Add(sDomain, a_iedpProvider);
			}
		}

		public void UnregisterProvider(string a_domain)
		{
		    // Removing a domain that is not registered does nothing.
		    m_dictProviders.Remove(a_domain);
		}

		public IExternalDataProvider GetProviderForDomain(string a_domain)
		{
            return m_dictProviders.ContainsKey(a_domain) ?
				m_dictProviders[a_domain] :
				null;
		}
	}
}
