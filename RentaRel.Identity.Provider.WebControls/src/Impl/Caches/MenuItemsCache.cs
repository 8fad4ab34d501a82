/*
 * Holds the current session's menu tree and its table of redirect entries keyed by item Id. They
 * are built through MenuService on first use and restored from the session array afterwards. Load
 * from the base class must run before any getter, because the fields stay null until
 * LoadCachedData assigns them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RentaRel.Identity.Provider.WebControls.Impl.Services;

namespace RentaRel.Identity.Provider.WebControls.Impl.Caches {
    public class MenuItemsCache : CacheObjectBaseNew<MenuItemsCache> {
        private Dictionary<string, Collection<WebMenuItem>> _webMenuItems;
        private Dictionary<Guid, PageRedirectElement> _pageElements;

        protected override object[] CreateCachedData() {
            LoadMenuItems(out Dictionary<string, Collection<WebMenuItem>> lWebMenuItems,
                          out Dictionary<Guid, PageRedirectElement> lPageElements);
            // Element order matters: LoadCachedData reads index 0 as the menu dictionary and index
            // 1 as the redirect table.
            return new object[] { lWebMenuItems, lPageElements };
        }

        protected override void LoadCachedData(object[] cacheData) {
            _webMenuItems = (Dictionary<string, Collection<WebMenuItem>>)cacheData[0];
            _pageElements = (Dictionary<Guid, PageRedirectElement>)cacheData[1];
        }

        public Dictionary<string, Collection<WebMenuItem>> GetAllMenuItems() {
            return _webMenuItems;
        }

        public Uri GetRedirectAddressForKey(Guid aKey) {
            // The three lookups share one shape: an unknown key returns null instead of throwing.
            // A new session parses the menu again and gets fresh Guids, so a key from another
            // session's cache does not match here.
            if (!_pageElements.TryGetValue(aKey, out PageRedirectElement lvalue)) {
                return null;
            }
            return lvalue.Url;
        }

        public string GetApplicationTitleForKey(Guid aKey) {
            if (!_pageElements.TryGetValue(aKey, out PageRedirectElement lvalue)) {
                return null;
            }
            return lvalue.AppTitle;
        }

        public string GetHandlerAddressForKey(Guid aKey) {
            if (!_pageElements.TryGetValue(aKey, out PageRedirectElement lvalue)) {
                return null;
            }
            return lvalue.HandlerAddress;
        }

        private void LoadMenuItems(out Dictionary<string, Collection<WebMenuItem>> aWebMenuItems,
                                   out Dictionary<Guid, PageRedirectElement> aRedirectAddresses) {

            aWebMenuItems = new Dictionary<string, Collection<WebMenuItem>>();
            aRedirectAddresses = new Dictionary<Guid, PageRedirectElement>();

            // The dictionaries start empty and are handed to the configured provider; the XML
            // provider adds entries to these same instances rather than replacing them.
            MenuService.LoadMenuItems(ref aWebMenuItems, ref aRedirectAddresses);
        }

    }
}
