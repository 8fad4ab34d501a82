/*
 * Defines the configuration schema for per-application certificates. The section holds application
 * elements directly, and each one names an application and gives its start URL, a request
 * certificate path, and a password-protected response certificate file.
 * CertificatesForApplicationManager reads the section, and CacheCertificates turns each element
 * into two certificates.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider.CertificateHandlers
{
    using System.Configuration;

    public class CertificatesHandler : ConfigurationSection
    {
        /// <summary>
        /// The empty name together with IsDefaultCollection lets application elements sit directly
        /// in the section, with no wrapping collection element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public CertForAppCollection CertificatesForApps { get { return (CertForAppCollection)this[""]; } }
    }

    [ConfigurationCollection(typeof(CertForAppElement), AddItemName = "application")]
    public class CertForAppCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new CertForAppElement();
        }

        /// <summary>
        /// Elements are keyed by name within this collection, while the certificate maps are keyed
        /// by start URL.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            if (element == null)
                throw new System.ArgumentNullException("element");

            return ((CertForAppElement)element).AppName;
        }
    }

    public class CertForAppElement : ConfigurationElement
    {
        [ConfigurationProperty("name")]
        public string AppName
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("startUrl")]
        public System.Uri AppStartUri
        {
            // Returns a new Uri built from the stored value's original text, so callers get the
            // URL exactly as written in the configuration.
            get { return new System.Uri(((System.Uri)this["startUrl"]).OriginalString); }
            set { this["startUrl"] = value; }
        }

        [ConfigurationProperty("reqCertPath")]
        public string RequestCertPublicPath
        {
            get { return (string)this["reqCertPath"]; }
            set { this["reqCertPath"] = value; }
        }

        [ConfigurationProperty("resCertPath")]
        public string ResponseCertPrivatePath
        {
            get { return (string)this["resCertPath"]; }
            set { this["resCertPath"] = value; }
        }

        [ConfigurationProperty("resCertPwd")]
        public string ResponseCertPrivatePassword
        {
            get { return (string)this["resCertPwd"]; }
            set { this["resCertPwd"] = value; }
        }
    }
}
