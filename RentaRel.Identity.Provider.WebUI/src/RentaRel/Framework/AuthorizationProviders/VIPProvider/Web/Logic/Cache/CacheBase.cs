/*
 * Base type for caches that fill themselves in Load, given a shared lock object.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Cache
{
    public abstract class CacheBase
    {
        public abstract void Load(object a_oSynch);
    }
}
