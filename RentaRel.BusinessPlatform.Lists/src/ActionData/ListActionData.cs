using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Lists.ActionData
{
  /// <summary>
  /// The data of an action run from a list: the condition the selected elements must meet and the messages when
  /// they don't or are gone; what of the hosting form is refreshed after, and whether the last run went through.
  /// </summary>
  [Serializable]
  public abstract class BaseListActionData : ButtonActionData
  {
    public DynamicValue<bool> Condition { get; set; }

    public DynamicValue<string> ConditionNotSatisfiedMessage { get; set; }

    public DynamicValue<string> ElementDontExistMessage { get; set; }

    public RefreshDataSourceType RefreshData { get; set; }

    public bool ActionExecuted { get; set; }
  }

  /// <summary>
  /// Several list actions run one after another.
  /// </summary>
  [Serializable]
  public class CompositeActionData : BaseListActionData, ICompositeActionData
  {
    public List<ButtonActionData> ActionList { get; set; } = new List<ButtonActionData>();
  }

  /// <summary>
  /// A script run on the client for a list.
  /// </summary>
  [Serializable]
  public class JavaScriptActionData : BaseListActionData, IExtendedClientButtonActionData
  {
    public string JavaScript { get; set; }

    public JavaScriptExecutionMode ExecutionMode { get; set; }
  }

  /// <summary>
  /// Back to the previous step of the breadcrumb.
  /// </summary>
  [Serializable]
  public class NavigateBackActionData : BaseListActionData
  {
  }
}
