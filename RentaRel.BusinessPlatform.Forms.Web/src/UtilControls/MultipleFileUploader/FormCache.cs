/*
 * Keeps one TempFileCache per form instance id in a static dictionary guarded by a lock. A cache
 * is created and loaded on first request and cleared when removed. AddFile writes straight through
 * TempFile.SaveFiles and does not touch the dictionary.
 */
using RentaRel.BusinessPlatform.Forms.Web.Cache;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader
{
    public static class FormCache
    {
        private static readonly System.Collections.Generic.Dictionary<System.Guid, TempFileCache> Caches = new System.Collections.Generic.Dictionary<System.Guid, TempFileCache>();
        private static readonly object CachesLock = new object();

        public static void AddFile(System.Guid a_instanceId, System.Guid a_fileId, string a_fileName, System.IO.Stream a_inputStream)
        {
            var a_cacheFile = new CacheFile(a_fileId, a_fileName, a_inputStream);
            TempFile.SaveFiles(a_instanceId, a_fileId, a_cacheFile);
        }

        public static TempFileCache GetCache(System.Guid a_instanceId, System.Func<bool> a_func = null)
        {
            lock (CachesLock)
            {
                if (Caches.TryGetValue(a_instanceId, out var cache))
                {
                    return cache;
                }

                // The predicate is used only when the cache is created; a later call for the same
                // id returns the existing cache and ignores a_func. Without a predicate, one that
                // always returns true is used.
                cache = new TempFileCache(a_func ?? new System.Func<bool>(() => { return true; }));
                cache.Load(a_instanceId);
                Caches.Add(a_instanceId, cache);
                return cache;
            }
        } // Get Cache

        public static void RemoveCache(System.Guid a_instanceId)
        {
            lock (CachesLock)
            {
                if (Caches.TryGetValue(a_instanceId, out var cache))
                {
                    RemoveCache(a_instanceId, cache);
                }
            }
        } // Remove Cache

        /// <summary>
        /// Called only from the public RemoveCache while CachesLock is held; the cache is cleared
        /// before its entry is removed.
        /// </summary>
        private static void RemoveCache(System.Guid a_instanceId, TempFileCache a_cache)
        {
            a_cache.Clear(a_instanceId);
            Caches.Remove(a_instanceId);
        } // Remove Cache
    } // FormCache
}
