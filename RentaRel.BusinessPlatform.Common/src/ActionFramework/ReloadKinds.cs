namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  /// <summary>
  /// What is refreshed after an action or a post-back.
  /// </summary>
  public enum ReloadKinds
  {
    None,
    Whole,
    Page,
    WholePage,
    WholeWindow,
    FullReload,
    Complete,
    Request,
    Trigger,
    SelectedElement,
    Object,
    NoRefresh,
    RefreshAutoComplete,
    ContainerOnPage,
    TemporarilyCache
  }
}
