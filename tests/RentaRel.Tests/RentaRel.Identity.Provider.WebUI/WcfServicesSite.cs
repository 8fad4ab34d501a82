using System;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Web;
using System.Web.Configuration;
using RentaRel.Tests.Account;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>
  /// The identity provider site running in-process with its WCF services (Web.config system.serviceModel) opened
  /// inside it on 127.0.0.1:20400/&lt;service&gt;.svc, so that they run on the site's own start-up (Global.asax).
  /// Mono builds no secured binding from configuration, so the binding of Web.config ("ProviderVipUser": message
  /// security, callers signing in with a user name) is built here as Web.config gives it; the token parser's
  /// federation binding Mono cannot run, so it is served over the same binding.
  /// </summary>
  public sealed class WcfServicesSite : IDisposable
  {
    public const string USER = "vip-provider";
    public const string PASSWORD = "Vip-provider-1";
    private const string BASE = "http://127.0.0.1:20400/";
    private static readonly List<System.ServiceModel.ServiceHost> Sm_hosts = new List<System.ServiceModel.ServiceHost>();

    public IdentityProviderSite Site { get; }

    public WcfServicesSite()
    {
      VipBackEnd.EnsureReady();
      Site = new IdentityProviderSite();
      // The test's way into the site: its handler running the code SiteHost.Run hands over, in a request of the site.
      File.WriteAllText(Path.Combine(Site.Dir, "Run.ashx"), "<%@ WebHandler Class=\"RentaRel.Tests.VipImpl.RunHandler\" %>");
      string opened = Run((a_context, a_base) => OpenServices(a_base), BASE);
      if (opened != "opened")
        throw new InvalidOperationException(opened);
    }

    /// <summary>
    /// The site's folder goes, its domain stays: ASP.NET's watchers would unload the domain, and Mono frees with it the
    /// generic-sharing data the JIT left there for the WCF listener's code, which the next WCF service opened in
    /// another domain then reads (the test host crashed natively in InternalChannelListenerBase.OnBeginAcceptChannel).
    /// </summary>
    public void Dispose()
    {
      Run((a_context, a_argument) =>
      {
        Sm_hosts.ForEach(a_host => a_host.Abort());
        return "";
      }, null);
      Site.Delete();
    }

    private string Run(Func<HttpContext, string, string> a_code, string a_argument)
    {
      Site.Host.Run(a_code, a_argument, null); // hands the code over; Web.config maps no Run.test
      return Site.Host.Request("Run.ashx", null, null, null).Body;
    }

    /// <summary>The binding Web.config names "ProviderVipUser".</summary>
    public static Binding ProviderVipUserBinding()
    {
      var binding = new WSHttpBinding(SecurityMode.Message);
      binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
      binding.Security.Message.EstablishSecurityContext = false;
      binding.Security.Message.NegotiateServiceCredential = false;
      return binding;
    }

    /// <summary>Runs in the site: each service of Web.config with its contract, and the behavior's validator.</summary>
    private static string OpenServices(string a_base)
    {
      try
      {
        var behavior = ((BehaviorsSection)WebConfigurationManager.GetSection("system.serviceModel/behaviors")).ServiceBehaviors["ProviderVipUser"];
        string validator = ((ServiceCredentialsElement)behavior[typeof(ServiceCredentialsElement)]).UserNameAuthentication.CustomUserNamePasswordValidatorType;
        foreach (ServiceElement service in ((ServicesSection)WebConfigurationManager.GetSection("system.serviceModel/services")).Services)
        {
          Type type = Type.GetType(service.Name + ", RentaRel.Identity.Provider.WebUI", true);
          var host = new CodeConfiguredHost(type, new Uri(a_base + type.Name + ".svc"));
          foreach (ServiceEndpointElement endpoint in service.Endpoints)
            host.AddServiceEndpoint(Type.GetType(endpoint.Contract + ", RentaRel.Identity.Provider.WebUI", true), ProviderVipUserBinding(), "");
          // Mono leaves the service's own behavior attributes ([HasDataContext], [ErrorServiceBehavior]) and
          // host.Credentials out of the description: they go in as .NET puts them.
          foreach (IServiceBehavior attribute in type.GetCustomAttributes(typeof(IServiceBehavior), true))
            if (!attribute.GetType().Namespace.StartsWith("System."))
              host.Description.Behaviors.Add(attribute);
          var credentials = new ServiceCredentials();
          credentials.ServiceCertificate.Certificate = new X509Certificate2(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "certs", "idp-response.pfx"), "vip-local");
          credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
          credentials.UserNameAuthentication.CustomUserNamePasswordValidator = (UserNamePasswordValidator)Activator.CreateInstance(Type.GetType(validator, true));
          host.Description.Behaviors.Remove<ServiceCredentials>();
          host.Description.Behaviors.Add(credentials);
          host.Open();
          Sm_hosts.Add(host);
        }
        return "opened";
      }
      catch (Exception e)
      {
        return e.ToString();
      }
    }

    /// <summary>A host configured by the test alone: Mono cannot apply Web.config's bindings.</summary>
    private sealed class CodeConfiguredHost : System.ServiceModel.ServiceHost
    {
      public CodeConfiguredHost(Type a_type, Uri a_address) : base(a_type, a_address)
      {
      }

      protected override void ApplyConfiguration()
      {
      }
    }

    /// <summary>A client of the service (its class name) signing in with the given password.</summary>
    public TContract Client<TContract>(string a_service, string a_password = PASSWORD)
    {
      var factory = new ChannelFactory<TContract>(ProviderVipUserBinding(), new EndpointAddress(new Uri(BASE + a_service + ".svc"), EndpointIdentity.CreateDnsIdentity("idp-response")));
      factory.Credentials.UserName.UserName = USER;
      factory.Credentials.UserName.Password = a_password;
      factory.Credentials.ServiceCertificate.DefaultCertificate = new X509Certificate2(Path.Combine(Site.Dir, "App_Data", "certs", "idp-response.cer"));
      factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
      return factory.CreateChannel();
    }
  }
}
