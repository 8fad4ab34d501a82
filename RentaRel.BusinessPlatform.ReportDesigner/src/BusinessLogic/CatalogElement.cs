namespace RentaRel.BusinessPlatform.ReportDesigner.BusinessLogic {
  /// <summary>
  /// An item of the report server's catalog (a report).
  /// </summary>
  public class CatalogElement {
    /// <summary>
    /// Gets or sets the item's name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the item's path on the report server, e.g. <c>/Sales/Q1</c>.
    /// </summary>
    public string Path { get; set; }
  }
}
