using History.ServiceLayer.Versions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Syndication;
using System.Web;
using UserIntegration.ServiceLayer.Interface;
using RentaRel.Framework.Data;

namespace UserIntegration.ServiceLayer.Impl
{
    /// <summary>
    /// Usługa dostarczajaca kanał RSS
    /// </summary>
    public class FeedServiceImpl : IFeedService
    {
        /// <summary>
        /// Providery
        /// </summary>
        private IEnumerable<IFeedItemProvider> FeedProviders;

        /// <summary>
        /// Tworzy instancje dostawców informacji RSS
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IFeedItemProvider> GetProviders()
        {
            // Providers are loaded by assembly file and type name from the web application's bin
            // folder.
            List<IFeedItemProvider> providers = new List<IFeedItemProvider>();
            List<KeyValuePair<string, string>> fqProviders = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("RentaRel.Identity.Provider.ServiceLayer.dll", "Hierarchy.ServiceLayer.Versions.FeedProvider"),
                new KeyValuePair<string, string>("RentaRel.Identity.Provider.ServiceLayer.dll", "Account.ServiceLayer.Versions.FeedProvider")
            };

            // A TypeLoadException is rethrown, while any other failure, including a missing
            // assembly, skips that provider.
            foreach (var tuple in fqProviders)
            {
                try
                {
                    var instance = Assembly.LoadFrom(Path.Combine(HttpRuntime.BinDirectory, tuple.Key)).CreateInstance(tuple.Value) as IFeedItemProvider;
                    // A type that is absent or does not implement IFeedItemProvider gives null
                    // here, and the resulting exception is ignored.
                    instance.Initialize();
                    providers.Add(instance);
                }
                catch (TypeLoadException)
                {                    
                    throw;
                }
                catch (Exception)
                {
                    //zignorowanie dowolnego innego wyjątku - nie wszystkie sekcje w szablonie są wypełniane providerami z listy fqProviders (gdyż niektóre z nich znajdują się w osobnych aplikacjach)
                }
            }

            return providers;
        }

        /// <summary>
        /// Zwraca gotowy feed syndykacynjny
        /// </summary>
        /// <param name="a_dateTime"></param>
        /// <returns></returns>
        public SyndicationFeed GetSyndicationFeed(DateTime a_dateTime)
        {
            List<SyndicationItem> items = new List<SyndicationItem>();

            // Providers are created and queried inside one scoped data context, which ends before
            // the feed is built.
            using (SimpleDataContextManager.CreateScoped())
            {
                //wywołanie na innym kontekście - bez deep copy encji
                FeedProviders = GetProviders();

                foreach (IFeedItemProvider provider in FeedProviders)
                {
                    items.AddRange(provider.GetItems(a_dateTime));
                }
            }

            // The feed's link is the address the current WCF request was sent to, so this needs an
            // operation context.
            return new SyndicationFeed("VIP", "VIP - Report Synchronization", OperationContext.Current.IncomingMessageHeaders.To, "VIP", DateTime.UtcNow, items);
        }
    }
}
