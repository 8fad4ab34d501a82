namespace RentaRel.Framework.Data
{
  /// <summary>
  /// The simple data context manager: one data context per scope. Named here as the kind of manager a
  /// data context configuration is set up with; it has no members yet, as no caller uses one.
  /// </summary>
  public class SimpleDataContextManager
  {
  }
}
