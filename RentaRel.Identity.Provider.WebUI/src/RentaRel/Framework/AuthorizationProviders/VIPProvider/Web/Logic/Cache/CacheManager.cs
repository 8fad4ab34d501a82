/*
 * Gives access to the certificate cache. Each read of Certificates builds a new CacheCertificates
 * and loads it, passing one static lock shared by all callers so that rebuilds run one at a time.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Cache
{
    /// <summary>
    /// Klasa pomocnicza, ulatwiajaca dostep do obiektow Cache
    /// </summary>
    public sealed class CacheManager
    {
        private static readonly object Sm_oCertificatesLock = new object();
        public static CacheCertificates Certificates
        {
            get
            {
                CacheCertificates cacheCertificates = new CacheCertificates();
                cacheCertificates.Load(Sm_oCertificatesLock);
                return cacheCertificates;
            }
        }

        private CacheManager() { }
    }
}
