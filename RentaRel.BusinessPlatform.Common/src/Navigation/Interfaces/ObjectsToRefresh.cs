namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// What is refreshed when a popup closes.
  /// </summary>
  public enum ObjectsToRefresh {
    /// <summary>
    /// Nothing.
    /// </summary>
    None,

    /// <summary>
    /// The whole page.
    /// </summary>
    WholePage,

    /// <summary>
    /// The object that opened the popup.
    /// </summary>
    Object,

    /// <summary>
    /// An update panel.
    /// </summary>
    UpdatePanel,

    /// <summary>
    /// An auto-complete control.
    /// </summary>
    AutoComplete,

    /// <summary>
    /// An asynchronous container.
    /// </summary>
    AsynchronousContainer,

    /// <summary>
    /// A dynamic container.
    /// </summary>
    DynamicContainer,

    /// <summary>
    /// A list of elements.
    /// </summary>
    ElementList,

    /// <summary>
    /// A form.
    /// </summary>
    Form,

    /// <summary>
    /// The interaction explorer above.
    /// </summary>
    UpperInteractionExplorer
  }
}
