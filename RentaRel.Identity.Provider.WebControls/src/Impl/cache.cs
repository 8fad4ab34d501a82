/*
 * Entry point for the session menu cache: each access gets the MenuItemsCache instance from
 * ObjectBuilder and loads it under one shared lock before returning it.
 */
using RentaRel.Framework;
using RentaRel.Identity.Provider.WebControls.Impl.Caches;

namespace RentaRel.Identity.Provider.WebControls.Impl {
    public static class Cache {
        private static readonly object _menuItemLock = new object();

        public static MenuItemsCache MenuItems {
            get
            {
                var lCache = ObjectBuilder.GetInstance<MenuItemsCache>();
                lCache.Load(_menuItemLock);
                return lCache;
            }
        }
    }
}
