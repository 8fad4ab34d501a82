namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// What a popup's page calls back into the page that opened it with.
  /// </summary>
  public static class ReloadsHelper {
    /// <summary>
    /// The script expression of the opening page's window, seen from a popup of <paramref name="a_popupArgs"/>' type: the
    /// parent of an iframe dialog, the opener of a browser window, the page itself for a standard dialog.
    /// </summary>
    public static string GetCorrectWindowScript(IPopupArgs a_popupArgs) {
      switch (a_popupArgs?.PopupType) {
        case PopupType.Iframe:
          return "window.parent";
        case PopupType.PopupWindow:
          return "window.opener";
        default:
          return "window";
      }
    }
  }
}
