using System;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the preview handler of a list with a form preview.
  /// </summary>
  [Serializable]
  public class ListWithPreviewHandlerNavigationData : EventArgNavigation {
    public VersionId FormId { get; set; }

    public DisplayMode Mode { get; set; }

    public bool Async { get; set; }
  }
}
