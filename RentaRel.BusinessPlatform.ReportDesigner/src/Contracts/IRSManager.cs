using RentaRel.BusinessPlatform.ReportDesigner.BusinessLogic;

namespace RentaRel.BusinessPlatform.ReportDesigner.Contracts {
  /// <summary>
  /// Works with the report server (SQL Server Reporting Services).
  /// </summary>
  public interface IRSManager {
    /// <summary>
    /// Tells whether a report server is configured.
    /// </summary>
    bool IsConfigured();

    /// <summary>
    /// Lists the reports in the report server's catalog.
    /// </summary>
    CatalogElement[] ListChildren();
  }
}
