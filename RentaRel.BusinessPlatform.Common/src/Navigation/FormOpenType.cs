namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// How an element (form, list, document) an action navigates to is opened.
  /// </summary>
  public enum FormOpenType {
    NoOpen,
    NavigateToElement,
    RedirectToElement,
    PopupElement,
    SwitchElement,
    ListPanel,
    OpenBrowserTab,
    CurrentTab,
    NewTab,
    NewTabWithoutRefresh,
    NewWindow,
    NewOreExistedWindow,
    Popup,
    ModalDialog,
    Docked,
    RedirectedPageInNewTab,
    Switch,
    WorkingPanel,
    Content,
    DocumentView,
    Preview
  }
}
