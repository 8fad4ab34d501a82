namespace RentaRel.BusinessPlatform.Common.DynamicValues
{
  /// <summary>
  /// A handler a form definition attaches to a control's event; its kinds say what runs.
  /// </summary>
  public abstract class DynamicHandler
  {
  }
}
