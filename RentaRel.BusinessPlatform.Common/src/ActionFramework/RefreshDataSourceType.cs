namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  /// <summary>
  /// What of the hosting form is refreshed after an action ran.
  /// </summary>
  public enum RefreshDataSourceType
  {
    None,
    FormReload,
    FullRefresh
  }
}
