using System.Configuration;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Config;

/// <summary>
/// Section CertificatesForFedSettings: the file name of the token parser service's federation
/// certificate, under Logic\CertificateProvider\Certificates.
/// </summary>
public class CertificatesForFedSettings : ConfigurationSection
{
	public static CertificatesForFedSettings CertificatesForFedConfiguration =>
		(CertificatesForFedSettings)ConfigurationManager.GetSection("CertificatesForFedSettings");

	[ConfigurationProperty("privateCertForFederationName", IsRequired = true)]
	public string PrivateCertForFederationName => (string)this["privateCertForFederationName"];
}
