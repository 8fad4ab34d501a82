/*
 * A WCF service that lists client endpoint names and returns the address of a named endpoint, both
 * read from the application's data source info. It requires ASP.NET compatibility mode and accepts
 * addresses from any filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using VTS2.Base;
using BaseLib.DataSource;
using RentaRel.BusinessPlatform.Common.Web.Services;

namespace RentaRel.BusinessPlatform.Web.Services;

[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
[ServiceBehavior(
    ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
public class WcfConfigService : IWcfConfigService
{
    public IEnumerable<string> GetClientEndpoints()
    {
        return App.Instance.DbSourceInfo.GetClientEndpointNames();
    }

    public string GetServiceAddress(string endpoint)
    {
        var clientEndpoint = App.Instance.DbSourceInfo.GetClientEndpoint(endpoint);
        return clientEndpoint.Address;
    }
}
