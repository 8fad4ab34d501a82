using System;
using System.Security.Cryptography.X509Certificates;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;

/// <summary>
/// The certificates of a relying application: its public one checks its requests, the private one
/// signs the responses sent to it.
/// </summary>
public interface ICertificateProvider
{
	X509Certificate2 GetCertifiacteForRequestByApplication(Uri a_appUri);

	X509Certificate2 GetCertifiacteForResponseByApplication(Uri a_appUri);
}
