// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.WorkflowStateMachine.Runtime.Variables;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// A runnable workflow: the definition the engine runs instances of, and its operations (states) by name.
  /// </summary>
  public interface IWorkflow
  {
    string Name { get; }

    WorkflowDefinition Definition { get; }

    IDictionary<string, IOperation> Operations { get; }

    /// <summary>
    /// Builds the variables an instance starts with from its input data (by variable name).
    /// </summary>
    VariablesCollection PrepareInputData(IDictionary<string, object> a_data);
  }

  /// <summary>
  /// An operation (state) of a workflow.
  /// </summary>
  public interface IOperation
  {
    string Name { get; }
  }

  /// <summary>
  /// An operation at which an instance waits for a trigger.
  /// </summary>
  public interface IWaitOperation : IOperation
  {
  }

  /// <summary>
  /// An operation that ends an instance.
  /// </summary>
  public interface IEndOperation : IOperation
  {
  }

  /// <summary>
  /// An operation passed through without waiting for a user (a check point).
  /// </summary>
  public interface IAutoOperation : IOperation
  {
  }

  /// <summary>
  /// A workflow built from a definition: each state with actions is a wait operation, each state without is an end.
  /// </summary>
  public sealed class RuntimeWorkflow : IWorkflow
  {
    public RuntimeWorkflow(WorkflowDefinition a_definition, Guid? a_typeId = null)
    {
      Definition = a_definition;
      TypeId = a_typeId;
      Operations = a_definition.States.ToDictionary(a_state => a_state.Name,
        a_state => a_state.Actions.Count == 0 ? (IOperation)new EndOperation(a_state.Name) : new WaitOperation(a_state.Name));
    }

    /// <summary>
    /// Gets the id of the snapshot of the definition, kept with each instance.
    /// </summary>
    public Guid? TypeId { get; }

    public string Name => Definition.Name;

    public WorkflowDefinition Definition { get; }

    public IDictionary<string, IOperation> Operations { get; }

    public VariablesCollection PrepareInputData(IDictionary<string, object> a_data)
    {
      return VariablesCollection.Create(Definition.GetVariables(), a_data);
    }

    private class WaitOperation : IWaitOperation
    {
      public WaitOperation(string a_name)
      {
        Name = a_name;
      }

      public string Name { get; }
    }

    private sealed class EndOperation : WaitOperation, IEndOperation
    {
      public EndOperation(string a_name) : base(a_name)
      {
      }
    }
  }
}
