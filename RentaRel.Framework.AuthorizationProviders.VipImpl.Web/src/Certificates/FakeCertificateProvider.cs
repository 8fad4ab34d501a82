/*
 * Supplies the request certificate by loading it through CacheManager on every read, so once it is
 * cached, repeated reads return the cached certificate.
 */
using System.Security.Cryptography.X509Certificates;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Cache;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Certificates
{
    public class FakeCertificateProvider : ICertificateProvider
    {
        public X509Certificate2 CertificateForRequest
        {
            get
            {
                return CacheManager.Certificate.GetRequestCertificate;
            }
        }
    }
}
