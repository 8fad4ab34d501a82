using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a list.
  /// </summary>
  public class ListNavigationData {
    /// <summary>
    /// Gets or sets the list to open.
    /// </summary>
    public VersionId ListId { get; set; }
  }
}
