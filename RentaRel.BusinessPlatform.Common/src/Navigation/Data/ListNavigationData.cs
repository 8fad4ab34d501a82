using System;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to a list.
  /// </summary>
  [Serializable]
  public class ListNavigationData : EventArgNavigation, INavigationArgsWithInputParameters {
    /// <summary>
    /// Gets or sets the list to open.
    /// </summary>
    public VersionId ListId { get; set; }

    /// <summary>
    /// Gets or sets the element whose related elements the list shows.
    /// </summary>
    public object ParentId { get; set; }

    public string ActionFilter { get; set; }

    public bool ShowActionPanel { get; set; } = true;

    public DisplayMode ListMode { get; set; }

    public InputParameters Parameters { get; set; }
  }
}
