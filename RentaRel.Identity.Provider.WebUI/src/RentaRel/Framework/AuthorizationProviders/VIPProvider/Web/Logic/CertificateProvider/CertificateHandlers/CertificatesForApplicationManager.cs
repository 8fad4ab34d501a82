/*
 * Reads the per-application certificate entries from the certForAppSettings configuration section
 * and returns them as a read-only copy.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider.CertificateHandlers
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class CertificatesForApplicationManager
    {
        public static ReadOnlyCollection<CertForAppElement> CertForAppSettings
        {
            get
            {
                var certSection = ConfigurationManager.GetSection("certForAppSettings") as CertificatesHandler;
                // A missing section, or a section handled by another type, yields an empty list,
                // so Load builds empty maps and every later lookup throws.
                if (certSection == null)
                    return new ReadOnlyCollection<CertForAppElement>(new List<CertForAppElement>());
                return certSection.CertificatesForApps.Cast<CertForAppElement>().ToList().AsReadOnly();
            }
        }
    }
}
