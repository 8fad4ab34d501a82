/*
 * Contract that fetches external data by domain string, with providers registered, looked up and
 * unregistered by that same domain key.
 */
using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.FormulaBackend
{
  public interface IExternalDataService
  {
    object GetData(IServiceProvider a_serviceProvider, string a_domain, object a_context);

    void RegisterProvider(IExternalDataProvider a_externalDataProvider);

    void UnregisterProvider(string a_domain);

    IExternalDataProvider GetProviderForDomain(string a_domain);
  }
}
