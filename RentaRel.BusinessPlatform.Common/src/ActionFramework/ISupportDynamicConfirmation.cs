namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  /// <summary>
  /// A control starting an action that tells whether it can ask the action's confirmation on the server.
  /// </summary>
  public interface ISupportDynamicConfirmation
  {
    bool IsSupportedDynamicConfirmation { get; }
  }
}
