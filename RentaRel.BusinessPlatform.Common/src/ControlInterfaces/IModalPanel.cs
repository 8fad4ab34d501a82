using System;

namespace RentaRel.BusinessPlatform.Common.ControlInterfaces {
  /// <summary>
  /// A modal window hosting a panel's content or a page.
  /// </summary>
  public interface IModalPanel {
    bool Modal { get; set; }

    bool AutoOpen { get; set; }

    int BoxHeight { get; set; }

    int BoxWidth { get; set; }

    int MaxHeight { get; set; }

    int MinHeight { get; set; }

    int MaxWidth { get; set; }

    int MinWidth { get; set; }

    bool Draggable { get; set; }

    bool Resizable { get; set; }

    string Title { get; set; }

    /// <summary>
    /// Script run before the window closes.
    /// </summary>
    string ClientBeforeCloseEvent { get; set; }

    /// <summary>
    /// Script run after the window closes.
    /// </summary>
    string ClientCloseEvent { get; set; }

    Uri Url { get; set; }

    string Callback { get; set; }
  }

  /// <summary>
  /// The client scripts that show and hide a modal panel.
  /// </summary>
  public interface IModalPanelMethod {
    string Callback { get; set; }

    string ClientShowFunction { get; }

    string ClientHideFunction { get; }
  }
}
