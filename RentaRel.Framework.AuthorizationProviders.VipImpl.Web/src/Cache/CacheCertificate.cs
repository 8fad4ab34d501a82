/*
 * Loads the request-signing X509 certificate once into the application cache and reuses it
 * afterwards. Load must run before GetRequestCertificate, which otherwise returns null.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
using RentaRel.Framework.Caching;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Cache
{
    public class CacheCertificate : CacheBase
    {
        X509Certificate2 m_requestCert;

        public override void Load(object a_oSynch)
        {
            // A cache hit skips both the lock and the file read, and the same cached instance is
            // handed to every loader.
            X509Certificate2 nCert = ApplicationCache.Get<X509Certificate2>("requestAppCert");

            if (nCert != null)
            {
                m_requestCert = nCert;
            }
            else
            {
                // The lock passed in by the caller serializes loading from the configured file and
                // password, with the key stored in the machine key set.
                lock (a_oSynch)
                {
                    m_requestCert = new X509Certificate2(
                        IPConfiguration.SoleInstance["RequestCertificatePath"],
                        IPConfiguration.SoleInstance["RequestCertificatePassword"],
                        X509KeyStorageFlags.MachineKeySet);

                    ApplicationCache.Insert<X509Certificate2>("requestAppCert", m_requestCert, TimeSpan.Zero, TimeSpan.Zero);
                }
            }
        }

        public X509Certificate2 GetRequestCertificate
        {
            get
            {
                return m_requestCert;
            }
        }
    }
}
