namespace RentaRel.BusinessPlatform.ReportDesigner.Services {
  /// <summary>
  /// Tells whether the current user may open a report.
  /// </summary>
  public interface IReportAccess {
    /// <summary>True when the current user may open the report at <paramref name="a_reportPath"/> (relative to the root catalog).</summary>
    bool CheckAccess(string a_reportPath);
  }
}
