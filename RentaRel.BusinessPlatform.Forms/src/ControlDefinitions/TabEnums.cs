namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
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
}
