using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;

namespace RentaRel.BusinessPlatform.Lists.ActionData
{
  /// <summary>
  /// A list action on the workflow run on the selected element of the data structure given.
  /// </summary>
  [Serializable]
  public abstract class WorkflowBaseActionData : BaseListActionData
  {
    public DynamicValue<VersionId> DsVersion { get; set; }
  }

  /// <summary>
  /// Starts a workflow of the version given, its input from mappings (on the selected element, or on a new one
  /// of <see cref="WorkflowBaseActionData.DsVersion"/>), and optionally shows it.
  /// </summary>
  [Serializable]
  public class AddWorkflowActionData : WorkflowBaseActionData, INavigationArgs
  {
    public DynamicValue<VersionId> Workflow { get; set; }

    public bool ForceElementSelection { get; set; }

    public bool AsynchronousInvoke { get; set; }

    public MappingsCollectionList InputMappings { get; set; }

    /// <summary>
    /// Fill the element created for the workflow.
    /// </summary>
    public MappingsCollectionList Mappings { get; set; }

    public bool NavigateToWorkflowView { get; set; }

    public DynamicValue<string> Message { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }

  /// <summary>
  /// Starts a workflow on the selected element, unless one already runs on it.
  /// </summary>
  [Serializable]
  public class AddWorkflowForExistingElementActionData : AddWorkflowActionData
  {
    public DynamicValue<string> WorkflowAlreadyRunnedMessage { get; set; }
  }

  /// <summary>
  /// How a list's workflow action picks the workflows it sends its decision to.
  /// </summary>
  public enum RunWorkflowType
  {
    BasedOnSelection,
    IdenpendentFromSelection
  }

  /// <summary>
  /// Sends a decision (an action code) to the workflows run on the selected elements, after the element's mappings.
  /// </summary>
  [Serializable]
  public class RunWorkflowActionData : WorkflowBaseActionData, INavigationArgs
  {
    public RunWorkflowType ActionType { get; set; }

    public DynamicValue<string> ActionCode { get; set; }

    public bool AsynchronousInvoke { get; set; }

    public MappingsCollectionList Mappings { get; set; }

    public bool NavigateToWorkflowView { get; set; }

    public DynamicValue<string> Message { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }

    /// <summary>
    /// The mappings run on the selected element.
    /// </summary>
    public DynamicValue<VersionId> GetMappingStructure() => DsVersion;
  }

  /// <summary>
  /// Shows the workflow run on the selected element.
  /// </summary>
  [Serializable]
  public class ViewWorkflowActionData : WorkflowBaseActionData, INavigationArgs
  {
    public DynamicValue<VersionId> WfVersion { get; set; }

    public FormOpenType FormOpenType { get; set; }

    public IPopupArgs PopupArgs { get; set; }
  }

  [Serializable]
  public class AssignUserOnWorkflowActionData : WorkflowBaseActionData
  {
    public DynamicValue<string> UserId { get; set; }

    public DynamicValue<bool> Reassign { get; set; }

    public DynamicValue<string> Message { get; set; }
  }

  [Serializable]
  public class ChooseUserOnWorkflowActionData : WorkflowBaseActionData
  {
    public DynamicValue<VersionId> List { get; set; }

    public string PopupHeight { get; set; }

    public string PopupWidth { get; set; }

    public DynamicValue<bool> Reassign { get; set; }

    public DynamicValue<string> Message { get; set; }
  }

  [Serializable]
  public class ClearUserOnWorkflowActionData : WorkflowBaseActionData
  {
    public DynamicValue<string> Message { get; set; }
  }

  /// <summary>
  /// Exports the tracking of the workflow run on the selected element, with its related workflows down to a level.
  /// </summary>
  [Serializable]
  public class ExportWorkflowTrackingActionData : BaseListActionData
  {
    public DynamicValue<VersionId> DataStructure { get; set; }

    public DynamicValue<VersionId> Version { get; set; }

    public DynamicValue<int> Level { get; set; }
  }
}
