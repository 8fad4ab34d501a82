/*
 * Serves request and response certificates by application URI. Each call reads
 * CacheManager.Certificates, so every lookup gets a freshly loaded cache object, which reuses the
 * application-cached maps when they are present.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using Cache;

    public class FakeCertificateProvider : ICertificateProvider
    {
        public X509Certificate2 GetCertifiacteForRequestByApplication(Uri a_appUri)
        {
            return CacheManager.Certificates.GetCertifiacteForRequestByApplication(a_appUri);
        }

        public X509Certificate2 GetCertifiacteForResponseByApplication(Uri a_appUri)
        {
            return CacheManager.Certificates.GetCertifiacteForResponseByApplication(a_appUri);
        }
    }
}
