/*
 * Holds two certificate maps keyed by each configured application's start URL: public certificates
 * for requests and private-key certificates for responses. Load first reuses both maps from the
 * application cache. Only if either one is missing does it rebuild both from configuration, under
 * the caller's lock, and store them back. The lookup methods then return the entry whose key is
 * the longest prefix of the given URI, so Load must run before either lookup.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using System.Security;
    using CertificateProvider.CertificateHandlers;
    using Caching;

    public class CacheCertificates : CacheBase
    {
        /// <summary>
        /// Keyed by start URL text and filled only by Load; it is null until Load runs.
        /// </summary>
        private IDictionary<string, X509Certificate2> m_requestCert;
        private IDictionary<string, X509Certificate2> m_responseCert;

        public override void Load(object a_oSynch)
        {
            var requestCero = ApplicationCache.Get<IDictionary<string, X509Certificate2>>("requestCert");
            var responseCerto = ApplicationCache.Get<IDictionary<string, X509Certificate2>>("responseCert");

            // Both entries must be present to be reused; if only one is cached, both maps are
            // rebuilt.
            if (requestCero != null && responseCerto != null)
            {
                this.m_requestCert = requestCero;
                this.m_responseCert = responseCerto;
                return;
            }

            lock (a_oSynch)
            {
                this.m_requestCert = new Dictionary<string, X509Certificate2>();
                this.m_responseCert = new Dictionary<string, X509Certificate2>();

                var configReqCert = CertificatesForApplicationManager.CertForAppSettings;
                foreach (CertForAppElement certForAppElement in configReqCert)
                {
                    // request
                    var x509CertRequest = new X509Certificate2(certForAppElement.RequestCertPublicPath);
                    // Dictionary.Add throws ArgumentException when two configured applications
                    // share the same start URL text.
                    this.m_requestCert.Add(certForAppElement.AppStartUri.ToString(), x509CertRequest);

                    // response
                    var x509CertResponse = new X509Certificate2(certForAppElement.ResponseCertPrivatePath, certForAppElement.ResponseCertPrivatePassword, X509KeyStorageFlags.MachineKeySet);
                    this.m_responseCert.Add(certForAppElement.AppStartUri.ToString(), x509CertResponse);
                }

                // Storing the new maps lets later Load calls, even on new instances, reuse them
                // instead of reading the certificate files again.
                ApplicationCache.Insert("requestCert", this.m_requestCert, TimeSpan.Zero, TimeSpan.Zero);
                ApplicationCache.Insert("responseCert", this.m_responseCert, TimeSpan.Zero, TimeSpan.Zero);
            }
        }

        public X509Certificate2 GetCertifiacteForRequestByApplication(Uri a_appUri)
        {
            string match = null;
            foreach (string key in this.m_requestCert.Keys)
            {
                // The longest prefix wins, compared ordinally and case-sensitively: with keys a/
                // and a/b/, the URI a/b/c matches both and the a/b/ certificate is returned.
                if (a_appUri.ToString().StartsWith(key, StringComparison.Ordinal) && (match == null || key.Length > match.Length))
                    match = key;
            }
            if (match != null)
                return this.m_requestCert[match];
            // Reached when no key is a prefix of the URI, which includes the case where no
            // applications are configured.
            throw new SecurityException(string.Format("Nie można znaleść certyfikatu obsługi żądania dla aplikacji o adresie: {0}", a_appUri.ToString()));
        }

        public X509Certificate2 GetCertifiacteForResponseByApplication(Uri a_appUri)
        {
            string match = null;
            foreach (string key in this.m_responseCert.Keys)
            {
                if (a_appUri.ToString().StartsWith(key, StringComparison.Ordinal) && (match == null || key.Length > match.Length))
                    match = key;
            }
            if (match != null)
                return this.m_responseCert[match];
            throw new SecurityException(string.Format("Nie można znaleść certyfikatu odpowiedzi dla aplikacji o adresie: {0}", a_appUri.ToString()));
        }
    }
}
