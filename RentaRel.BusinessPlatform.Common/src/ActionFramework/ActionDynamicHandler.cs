using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  /// <summary>
  /// A handler that runs an action, and what the page refreshes after it.
  /// </summary>
  public class ActionDynamicHandler : DynamicHandler
  {
    public ReloadKinds ReloadKind { get; set; }

    /// <summary>
    /// The container refreshed when <see cref="ReloadKind"/> is <see cref="ReloadKinds.ContainerOnPage"/>.
    /// </summary>
    public string NameOfContainerToRefresh { get; set; }

    /// <summary>
    /// The action the handler runs.
    /// </summary>
    public ButtonActionData ActionData { get; set; }
  }
}
