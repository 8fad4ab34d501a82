using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.BusinessPlatform.Forms.ActionData
{
  /// <summary>
  /// Starts a workflow of the version given, with input from the form's record (new data structures) or by
  /// mappings, and optionally shows it or maps its output back.
  /// </summary>
  [Serializable]
  public class AddWorkflowActionData : FormActionData, INavigationArgs
  {
    public DynamicValue<VersionId> Version { get; set; }

    public MappingsCollectionList InputMappings { get; set; }

    /// <summary>
    /// Where in the form's record the workflow's input parameters are.
    /// </summary>
    public VtsPathWrapper InputParametersRoot { get; set; }

    public bool AsynchronousInvoke { get; set; }

    public bool DoOutputMappings { get; set; }

    public RecordSpecF OutputStruct { get; set; }

    public VtsSchemaMapInPlace OutputMapInPlace { get; set; }

    public bool NavigateToWorkflowView { get; set; }

    public DynamicValue<string> Message { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }

  /// <summary>
  /// Sends the user's decision (an action code) to the workflow the form is shown in.
  /// </summary>
  [Serializable]
  public class RunWorkflowActionData : FormActionData
  {
    public DynamicValue<string> ActionCode { get; set; }

    public DynamicValue<string> ActionText { get; set; }

    public bool AsynchronousInvoke { get; set; }
  }

  /// <summary>
  /// Shows the workflow run on the form's element.
  /// </summary>
  [Serializable]
  public class ViewWorkflowActionData : FormActionData, INavigationArgs
  {
    /// <summary>
    /// The data structure of the element (the form's data source when empty).
    /// </summary>
    public DynamicValue<VersionId> Version { get; set; }

    public DynamicValue<VersionId> WfVersion { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }

  /// <summary>
  /// Exports the tracking of the workflow run on the form's element, with its related workflows down to a level.
  /// </summary>
  [Serializable]
  public class ExportWorkflowTrackingActionData : FormActionData
  {
    public DynamicValue<VersionId> Version { get; set; }

    public DynamicValue<int> Level { get; set; }
  }

  /// <summary>
  /// Makes the given user the performer of the workflow's current step.
  /// </summary>
  [Serializable]
  public class AssignUserOnWorkflowActionData : FormActionData
  {
    public DynamicValue<string> UserId { get; set; }

    public DynamicValue<bool> Reassign { get; set; }

    public DynamicValue<string> Message { get; set; }
  }

  /// <summary>
  /// Lets the user choose the performer of the workflow's current step from a list shown in a popup.
  /// </summary>
  [Serializable]
  public class ChooseUserOnWorkflowActionData : FormActionData
  {
    public DynamicValue<VersionId> List { get; set; }

    public string PopupHeight { get; set; }

    public string PopupWidth { get; set; }

    public DynamicValue<bool> Reassign { get; set; }

    public DynamicValue<string> Message { get; set; }
  }

  /// <summary>
  /// Clears the performer of the workflow's current step.
  /// </summary>
  [Serializable]
  public class ClearUserOnWorkflowActionData : FormActionData
  {
    public DynamicValue<string> Message { get; set; }
  }
}
