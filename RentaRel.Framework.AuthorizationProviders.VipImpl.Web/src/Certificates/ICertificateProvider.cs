/*
 * Exposes one X509Certificate2, named as the certificate to use for outgoing requests.
 */
using System.Security.Cryptography.X509Certificates;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Certificates
{
    public interface ICertificateProvider
    {
        X509Certificate2 CertificateForRequest { get; }
    }
}
