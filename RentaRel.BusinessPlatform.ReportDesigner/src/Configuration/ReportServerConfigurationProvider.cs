using System.Configuration;
using System.Net;

namespace RentaRel.BusinessPlatform.ReportDesigner.Configuration {
  /// <summary>
  /// The report server settings from the host's <c>appSettings</c>: <c>ReportServerUrl</c>, <c>ReportServerRootCatalog</c>
  /// and, for a named account, <c>ReportServerUser</c>/<c>ReportServerPassword</c>/<c>ReportServerDomain</c> (else the
  /// process's own credentials). Hosts export a sealed subclass with their PlatformConfigMetadata.
  /// </summary>
  public abstract class ReportServerConfigurationProvider : IReportServerConfiguration {
    public virtual string ServerViewPageAddress {
      get { return ConfigurationManager.AppSettings["ReportServerUrl"]; }
    }

    public virtual string RootCatalog {
      get { return ConfigurationManager.AppSettings["ReportServerRootCatalog"] ?? "/"; }
    }

    public virtual ICredentials ReportCredentials {
      get {
        var user = ConfigurationManager.AppSettings["ReportServerUser"];
        return string.IsNullOrEmpty(user)
          ? CredentialCache.DefaultNetworkCredentials
          : new NetworkCredential(user, ConfigurationManager.AppSettings["ReportServerPassword"], ConfigurationManager.AppSettings["ReportServerDomain"]);
      }
    }
  }
}
