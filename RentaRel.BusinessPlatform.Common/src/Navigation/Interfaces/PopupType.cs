namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// The kind of popup.
  /// </summary>
  public enum PopupType {
    /// <summary>
    /// The standard dialog.
    /// </summary>
    Standard,

    /// <summary>
    /// A dialog with an iframe.
    /// </summary>
    Iframe,

    /// <summary>
    /// A browser window.
    /// </summary>
    PopupWindow
  }
}
