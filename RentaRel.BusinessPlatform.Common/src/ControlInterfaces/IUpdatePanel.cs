using System;
using System.Collections.ObjectModel;

namespace RentaRel.BusinessPlatform.Common.ControlInterfaces {
  /// <summary>
  /// A panel whose content is refreshed asynchronously, on its triggers or from script.
  /// </summary>
  public interface IUpdatePanel : IUpdatePanelMethod {
    /// <summary>
    /// Gets the client ids of the controls whose postbacks refresh the panel.
    /// </summary>
    Collection<string> Triggers { get; }

    bool AttachHeader { get; set; }

    bool PostOnlyInnerContent { get; set; }

    /// <summary>
    /// Gets or sets the address the panel's content is requested from.
    /// </summary>
    Uri Url { get; set; }

    bool RenderContentOnStart { get; set; }

    /// <summary>
    /// Makes the panel load its content from another address.
    /// </summary>
    void Redirect(Uri a_url);

    UpdatePanelRefreshHandler Refresh { get; set; }

    UpdatePanelRenderAjax RenderAjax { get; set; }

    UpdatePanelPreRenderHandler PreRenderRefresh { get; set; }
  }

  /// <summary>
  /// The client script that refreshes an update panel.
  /// </summary>
  public interface IUpdatePanelMethod {
    string ClientRefreshMethod { get; }
  }

  /// <summary>
  /// Called when the panel is refreshed.
  /// </summary>
  public delegate void UpdatePanelRefreshHandler();

  /// <summary>
  /// Called before a refreshed panel renders.
  /// </summary>
  public delegate void UpdatePanelPreRenderHandler();

  /// <summary>
  /// Decides whether the panel renders its content in an asynchronous refresh.
  /// </summary>
  public delegate bool UpdatePanelRenderAjax();
}
