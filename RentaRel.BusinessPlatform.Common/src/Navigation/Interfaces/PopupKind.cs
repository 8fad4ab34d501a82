namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// Where a page is shown; the kinds after <see cref="Window"/> are popups.
  /// </summary>
  public enum PopupKind {
    None,
    Workspace,
    Window,
    Popup,
    PopupEx,
    ShowModalDialog,
    Iframe,
    Panel,
    InPanel
  }
}
