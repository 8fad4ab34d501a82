/*
 * Builds the WCF host for TokenParserService. It loads the federation private certificate, whose
 * file name comes from configuration, out of the application's Certificates folder. That
 * certificate serves both as the service certificate and as a known certificate for issued-token
 * authentication.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Hosting;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Config;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services
{
    public class TokenParserServiceHostFactory : ServiceHostFactoryBase
    {
        public override ServiceHostBase CreateServiceHost(String constructorString, Uri[] baseAddresses)
        {
            ServiceHost serviceHost = new ServiceHost(typeof(TokenParserService), baseAddresses);

            // The path is ApplicationPhysicalPath, then Logic\CertificateProvider\Certificates\,
            // then the configured file name. A file that is missing or cannot be opened makes the
            // X509Certificate2 constructor throw, so the host is never created.
            var certFile = new X509Certificate2(String.Format("{0}\\Logic\\CertificateProvider\\Certificates\\{1}", 
                                                              HostingEnvironment.ApplicationPhysicalPath, 
                                                              CertificatesForFedSettings.CertificatesForFedConfiguration.PrivateCertForFederationName), "CERTIFICATE_PASSWORD_PLACEHOLDER");


            serviceHost.Credentials.ServiceCertificate.Certificate = certFile;
            serviceHost.Credentials.IssuedTokenAuthentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
            serviceHost.Credentials.IssuedTokenAuthentication.KnownCertificates.Add(certFile);

            return serviceHost;
        }
    }
}
