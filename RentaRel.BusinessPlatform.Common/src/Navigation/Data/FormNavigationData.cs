using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a form, on one element.
  /// </summary>
  public class FormNavigationData {
    /// <summary>
    /// Gets or sets the form to open.
    /// </summary>
    public VersionId FormId { get; set; }

    /// <summary>
    /// Gets or sets the id of the element to show.
    /// </summary>
    public object ElementId { get; set; }
  }
}
