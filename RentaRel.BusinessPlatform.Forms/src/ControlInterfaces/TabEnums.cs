using System;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces
{
  /// <summary>
  /// When the lists on tabs are loaded.
  /// </summary>
  public enum ListLoadingMode
  {
    Default,
    Custom
  }

  /// <summary>
  /// When tabs are loaded: with the form, or when opened.
  /// </summary>
  public enum TabsLoadingMode
  {
    Default,
    Async
  }

  /// <summary>
  /// Where a tab strip shows its buttons.
  /// </summary>
  public enum TabModes
  {
    Top
  }

  public static class TabModesExtensions
  {
    /// <summary>
    /// The tab mode as stored, or the top tabs when the stored value is not one known.
    /// </summary>
    public static TabModes GetCorrectValue(this TabModes a_mode)
    {
      return Enum.IsDefined(typeof(TabModes), a_mode) ? a_mode : TabModes.Top;
    }
  }
}
