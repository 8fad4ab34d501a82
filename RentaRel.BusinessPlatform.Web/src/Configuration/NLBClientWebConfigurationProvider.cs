using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    /// <summary>
    /// Registered as the web element's IComponentConfiguration for the load-balanced service
    /// client.
    /// </summary>
    [PlatformConfigMetadata(PlatformElementType.Web, typeof(IComponentConfiguration))]
    internal sealed class NLBClientWebConfigurationProvider : ClientConfigurationProvider
    {
        public override string ServicesHostAddress
        {
            get
            {
                // Port 0 means the services run on the local machine; an empty host is returned so
                // the client binds to the application's local services, which avoids network
                // interfaces that would need a firewall opening.
                if (NlbHostConfigurationSection.Port != 0)
                {
                    return base.ServicesHostAddress;
                }
                else
                {
                    //specjalny przypadek - jeżeli w połączeniu zdefiniowano port 0, to parametry zdalnych serwisów wskazują na lokalną maszynę (127.0.0.1), ale jako host podajemy jawnie ""
                    //takie rozwiązanie jest preferowane, pork binujemy do serwisów aplikację (które domyślnie nasłuchują pod localhost), a nie interfejsy sieciowe, które będą wymagałby firewall przepuszczającego ruch aplikacji.
                    return string.Empty;
                }
            }
        }
    }
}
