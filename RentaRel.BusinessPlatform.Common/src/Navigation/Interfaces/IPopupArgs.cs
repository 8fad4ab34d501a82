using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// How an element opened in a popup is shown.
  /// </summary>
  public interface IPopupArgs {
    /// <summary>
    /// Gets or sets the height of the window.
    /// </summary>
    string WindowHeight { get; set; }

    /// <summary>
    /// Gets or sets the width of the window.
    /// </summary>
    string WindowWidth { get; set; }

    /// <summary>
    /// Gets or sets the type of the popup.
    /// </summary>
    PopupType PopupType { get; set; }

    /// <summary>
    /// Gets or sets the name of the function called on popup open event.
    /// </summary>
    string OpenFunction { get; set; }

    /// <summary>
    /// Gets or sets the name of the function called on popup close event.
    /// </summary>
    string CloseFunction { get; set; }

    /// <summary>
    /// Gets or sets the name of the container to refresh.
    /// </summary>
    string NameOfContainerToRefresh { get; set; }

    /// <summary>
    /// Gets or sets the object to refresh.
    /// </summary>
    ObjectsToRefresh ObjectToRefresh { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    DynamicValue<string> Title { get; set; }
  }
}
