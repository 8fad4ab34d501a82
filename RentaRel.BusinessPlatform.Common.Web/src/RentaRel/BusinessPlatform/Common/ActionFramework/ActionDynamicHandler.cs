using RentaRel.BusinessPlatform.Common.CommandFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  /// <summary>
  /// A handler that runs an action, and what the page refreshes after it. It sits beside BaseAction in
  /// this assembly, where the action manager that prepares actions is.
  /// </summary>
  public partial class ActionDynamicHandler : DynamicHandler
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

    /// <summary>
    /// Prepares the action for its data in the context and executes it.
    /// </summary>
    public override void Invoke(DynamicContext a_context)
    {
      var action = ObjectBuilder.GetInstance<IActionManagerHelper>().PrepareAction(ActionData, a_context);
      ((ICommand)action).Execute();
    }
  }
}
