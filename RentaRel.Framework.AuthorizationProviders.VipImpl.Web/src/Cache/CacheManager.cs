/*
 * Hands out a freshly loaded CacheCertificate on every access. All of them share one static lock,
 * so certificate loading is serialized across threads.
 */
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
using RentaRel.Framework.Caching;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Cache
{
    public sealed class CacheManager
    {
        static readonly object Sm_oCertificateLock = new object();

        private CacheManager() { }

        public static CacheCertificate Certificate
        {
            get
            {
                CacheCertificate nCertificateCache = new CacheCertificate();
                nCertificateCache.Load(Sm_oCertificateLock);
                return nCertificateCache;
            }
        }
    }
}
