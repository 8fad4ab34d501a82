/*
 * Static entry point that hands menu loading to the provider named as default in the menuService
 * configuration section. The provider is created on the first call under a lock, with a second
 * null check so that concurrent first calls create it only once. Later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration.Provider;
using System.Web.Configuration;
using RentaRel.Identity.Provider.WebControls.Impl.Caches;
using RentaRel.Identity.Provider.WebControls.Impl.Configuration;
using RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers;

namespace RentaRel.Identity.Provider.WebControls.Impl.Services {
    public class MenuService {
        private static readonly object m_oSynchRoot = new object();
        private static IMenuProvider m_oMenuProvider = null;


        /// <summary>
        /// Relies on LoadProviders having set m_oMenuProvider; without the section or a matching
        /// provider it is still null when the next line runs.
        /// </summary>
        public static void LoadMenuItems(ref Dictionary<string, Collection<WebMenuItem>> aWebMenuItems, ref  Dictionary<Guid, PageRedirectElement> aRedirectAddresses) {
            LoadProviders();
            m_oMenuProvider.LoadMenuItems(ref aWebMenuItems, ref aRedirectAddresses);
        }

        private static void LoadProviders() {
            if (m_oMenuProvider == null) {
                lock (m_oSynchRoot) {
                    if (m_oMenuProvider == null) {
                        var lMenuSection =
                        MenuServiceSettingsSection.MenuServiceSettingsConfiguration;

                        if (lMenuSection != null) {
                            var lProviderCollection = new ProviderCollection();
                            // Mono's ProvidersHelper takes only a ProviderBase type; the cast below checks IMenuProvider.
                            ProvidersHelper.InstantiateProviders(lMenuSection.Providers, lProviderCollection,
                                                                 typeof (ProviderBase));
                            // The cast throws InvalidCastException when the default provider does
                            // not implement IMenuProvider. An unknown name gives null and leaves
                            // the field unset, so the next call tries again.
                            m_oMenuProvider =
                            (IMenuProvider) lProviderCollection[lMenuSection.DefaultProvider];
                        }
                    }
                }
            }
        }
    }
}
