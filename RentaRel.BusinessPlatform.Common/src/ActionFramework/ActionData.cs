using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.CommandFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.ActionFramework {
  /// <summary>
  /// The definition of an action: what an action class runs with.
  /// </summary>
  [Serializable]
  public abstract class ActionData {
    public Guid Id { get; set; }
  }

  public interface IConfirmableButtonActionData {
    DynamicValue<string> ConfirmationText { get; }

    DynamicValue<bool> DisplayConfirmation { get; }

    bool AmIStaticConfirmation();
  }

  /// <summary>
  /// An action started by a button, optionally asking for confirmation first.
  /// </summary>
  [Serializable]
  public abstract class ButtonActionData : ActionData, IConfirmableButtonActionData {
    public DynamicValue<string> ConfirmationText { get; set; }

    /// <summary>
    /// Whether the confirmation is asked at all (a formula decides it on the server).
    /// </summary>
    public DynamicValue<bool> DisplayConfirmation { get; set; }

    /// <summary>
    /// The confirmation is asked on the page before the postback when the action has a text for it.
    /// </summary>
    public virtual bool AmIStaticConfirmation() {
      return !DynamicValue.IsNullOrEmpty(ConfirmationText);
    }
  }

  public interface IAccessibilityConfigurableActionData {
    bool ReadOnlyEnabled { get; }
  }

  public interface ICompositeActionData {
    List<ButtonActionData> ActionList { get; }
  }

  public enum JavaScriptExecutionMode {
    OnClick,
    OnMouseOver,
    Before,
    AfterViewLoaded,
    DelayedExecution,
    /// <summary>Runs on click without adding the next step to the breadcrumbs.</summary>
    ExecuteAndNotAddNextStepToBreadcrumb
  }

  public interface IClientButtonActionData {
    string JavaScript { get; }
  }

  public interface IExtendedClientButtonActionData : IClientButtonActionData {
    JavaScriptExecutionMode ExecutionMode { get; }
  }

  public interface IAction : ICommand {
    object Data { get; set; }
  }

  public interface IAction<T> : IAction where T : ActionData {
    new T Data { get; set; }
  }

  public enum Positions {
    Top,
    Bottom,
    Toolbar
  }

  /// <summary>
  /// A button of an action panel.
  /// </summary>
  [Serializable]
  public class ActionDataButtonDefinition {
    public Guid Id { get; set; }

    public DynamicValue<string> Name { get; set; }

    public DynamicValue<string> ToolTip { get; set; }

    public DynamicValue<string> CssClass { get; set; }

    public DynamicValue<bool> IsVisible { get; set; }

    public Guid? IconId { get; set; }

    public bool HideOnActionList { get; set; }

    public bool ReadOnlyVisibility { get; set; }

    /// <summary>
    /// Gets or sets whether the button is also shown in the rows of the list columns it is selected for.
    /// </summary>
    public bool IsActionButton { get; set; }

    public List<Guid> ActionColumnsSelected { get; set; } = new List<Guid>();

    public DynamicHandler OnClick { get; set; }
  }

  /// <summary>
  /// The buttons of an action panel and where it stands.
  /// </summary>
  [Serializable]
  public class ActionDataPanelDefinition {
    public Positions PanelPosition { get; set; }

    public List<ActionDataButtonDefinition> Buttons { get; } = new List<ActionDataButtonDefinition>();
  }
}
