/*
 * Base for cache loaders whose Load takes a shared lock object.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Cache
{
    public abstract class CacheBase
    {
        public abstract void Load(object a_oSynch);
    }
}
