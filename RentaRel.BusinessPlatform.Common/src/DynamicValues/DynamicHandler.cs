namespace RentaRel.BusinessPlatform.Common.DynamicValues
{
  /// <summary>
  /// A handler a form definition attaches to a control's event; its kinds say what runs.
  /// </summary>
  public abstract class DynamicHandler
  {
    /// <summary>
    /// Runs the handler in the context of its caller.
    /// </summary>
    public abstract void Invoke(DynamicContext a_context);
  }
}
