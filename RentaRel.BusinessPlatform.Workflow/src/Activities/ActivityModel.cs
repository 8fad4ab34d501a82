using System;
using System.Collections.Generic;
using MappingsMechanismBLL.Mappings;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Activities
{
  /// <summary>
  /// Creates activities by type and name.
  /// </summary>
  public class ActivityFactory
  {
    public T Create<T>(string a_name) where T : Activity, new()
    {
      return new T { Name = a_name, DisplayName = a_name };
    }
  }

  /// <summary>
  /// An activity that runs mappings and submits what they wrote when asked to.
  /// </summary>
  [Serializable]
  public abstract class MappingActivity : Activity
  {
    public List<MappingsCollection> Mappings { get; } = new List<MappingsCollection>();

    public bool SubmitChanges { get; set; }
  }

  /// <summary>
  /// Maps the inputs of a merged sub-workflow from its caller.
  /// </summary>
  [Serializable]
  public class InputMappingActivity : MappingActivity
  {
  }

  /// <summary>
  /// Maps the outputs of a merged sub-workflow back to its caller.
  /// </summary>
  [Serializable]
  public class OutputMappingActivity : MappingActivity
  {
  }

  /// <summary>
  /// A sub-workflow merged into the definition that calls it: its activities, routes and variables, entered and
  /// left through its internal ports.
  /// </summary>
  [Serializable]
  public class ExtendedWorkflowActivity : CompositeActivity
  {
    public ExtendedWorkflowActivity(string a_name, string a_workflowName)
    {
      Name = a_name;
      WorkflowName = a_workflowName;
      InternalEntryPort = new Port(this, "InternalEntry");
      InternalExitPort = new Port(this, "InternalExit");
      InternalExceptionExitPort = new Port(this, "InternalExceptionExit");
    }

    public string WorkflowName { get; }

    public List<VariableDefinition> Variables { get; } = new List<VariableDefinition>();

    public DynamicValue<VersionId> PreviewForm { get; set; }

    public Port InternalEntryPort { get; }

    public Port InternalExitPort { get; }

    public Port InternalExceptionExitPort { get; }
  }

  /// <summary>
  /// Helpers of mapping lists.
  /// </summary>
  public static class MappingsListExtensions
  {
    /// <summary>
    /// Tells whether the list has any mapping.
    /// </summary>
    public static bool HasValue(this List<MappingsCollection> a_mappings)
    {
      return a_mappings != null && a_mappings.Exists(a_collection => a_collection != null && a_collection.Count > 0);
    }
  }
}
