/*
 * Gives derived types a cache kept in the current HTTP session. Load looks for an object array
 * under the full name of T and builds it with CreateCachedData only when it is missing. It then
 * stores the array and passes it to LoadCachedData, which fills the instance's fields. The session
 * is checked again under the caller's lock, so concurrent first calls build the data once.
 */
using System;
using System.Web;

namespace RentaRel.Identity.Provider.WebControls.Impl.Caches
{
    public abstract class CacheObjectBaseNew
    {
        protected abstract Object[] CreateCachedData();
        protected abstract void     LoadCachedData(Object[] cacheData);
    }
    
    public abstract class CacheObjectBaseNew<T> : CacheObjectBaseNew where T : CacheObjectBaseNew
    {
        public void Load(Object synchRoot)
        {
            var lCache = HttpContext.Current.Session[_uniqueCacheName] as Object[];
            if (lCache != null)
            {
                LoadCachedData(lCache);
                return;
            }
            
            lock (synchRoot)
            {
                lCache = HttpContext.Current.Session[_uniqueCacheName] as Object[];
                if (lCache != null)
                {
                    LoadCachedData(lCache);
                    return;
                }

                lCache = CreateCachedData();

                HttpContext.Current.Session[_uniqueCacheName] = lCache;
                LoadCachedData(lCache);
            }
        }
        
        /// <summary>
        /// Each closed type gets its own session key, so MenuItemsCache data never mixes with data
        /// from another derived cache.
        /// </summary>
        private readonly string _uniqueCacheName = typeof(T).FullName;
    }
}
