using System.Net;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.ReportDesigner.Configuration {
  /// <summary>
  /// Where the report server is and how the platform signs in to it.
  /// </summary>
  public interface IReportServerConfiguration : IApplicationConfiguration {
    /// <summary>The address of the report server's web service (e.g. http://host/ReportServer).</summary>
    string ServerViewPageAddress { get; }

    /// <summary>The catalog folder the platform's reports sit in (e.g. /Reports).</summary>
    string RootCatalog { get; }

    /// <summary>The credentials the report requests are made with.</summary>
    ICredentials ReportCredentials { get; }
  }
}
