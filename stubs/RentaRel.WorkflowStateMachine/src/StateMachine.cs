// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.WorkflowStateMachine.Exceptions;
using RentaRel.WorkflowStateMachine.Impl;
using RentaRel.WorkflowStateMachine.Runtime.Variables;

namespace RentaRel.WorkflowStateMachine.Impl
{
  /// <summary>
  /// Runs one instance of a workflow. A start puts the instance at the definition's start state; a trigger moves
  /// it along the action of that name to the action's target state. Each step runs in one transaction: the
  /// subscribers write it (persistence, tracking) on <see cref="StateChanged"/>; a state without actions ends the
  /// instance. Loading a waiting instance takes a subscriber that is an <see cref="IPersistenceService"/>.
  /// </summary>
  public sealed class StateMachine : IStateMachine
  {
    /// <summary>
    /// The signature of this process as a worker of instances (machine and process id); each step's ticket stamp is
    /// unique besides.
    /// </summary>
    public static readonly string WorkerSignature = string.Format("{0}-{1}", System.Environment.MachineName, System.Diagnostics.Process.GetCurrentProcess().Id);

    private readonly ITransactionService m_transactionService;
    private readonly List<IEventSubscriber> m_subscribers;
    private volatile bool m_abortRequested;

    public StateMachine(IWorkflow a_workflow, Guid a_instanceId, ITransactionService a_transactionService, IEnumerable<IEventSubscriber> a_subscribers)
    {
      Workflow = a_workflow;
      InstanceId = a_instanceId;
      m_transactionService = a_transactionService;
      m_subscribers = a_subscribers.Where(a_subscriber => a_subscriber != null).ToList();
      foreach (var subscriber in m_subscribers)
        subscriber.Subscribe(this);
    }

    public Guid InstanceId { get; }

    public IWorkflow Workflow { get; }

    public IStateRepresentation CurrentState { get; private set; }

    public event EventHandler<StateEventArgs> BeforeStart;
    public event EventHandler<StateEventArgs> BeforeOperation;
    public event EventHandler<StateEventArgs> AfterOperation;
    public event EventHandler<StateEventArgs> StateChanged;
    public event EventHandler<StateEventArgs> TransactionCommitted;
    public event EventHandler<StateEventArgs> AfterOperationClean;
    public event EventHandler<StateEventArgs> AfterCompleted;
    public event EventHandler<StateEventArgs> OperationException;
    public event EventHandler<StateEventArgs> ExecutionAborted;
    public event EventHandler<StateEventArgs> ExecutionStopped;

    public void RequestAbort()
    {
      m_abortRequested = true;
    }

    /// <summary>
    /// Starts the instance with its input data (by variable name).
    /// </summary>
    public IStateRepresentation Start(IDictionary<string, object> a_data)
    {
      var definition = Workflow.Definition;
      var variables = VariablesCollection.Create(definition.GetVariables(), a_data);
      var initial = new StateRepresentation(InstanceId, definition.StartState, ExecutionStatus.Idle, null, variables);
      BeforeStart?.Invoke(this, new StateEventArgs(initial));
      return Step(initial, definition.StartState, null);
    }

    /// <summary>
    /// Wakes the waiting instance with a trigger.
    /// </summary>
    public IStateRepresentation Continue(ITrigger a_trigger)
    {
      var persistence = m_subscribers.OfType<IPersistenceService>().FirstOrDefault()
        ?? throw new InvalidOperationException("The state machine has no persistence to load the instance from.");
      var current = persistence.LoadState() ?? throw new WorkflowOperationException(string.Format("There is no workflow instance {0}.", InstanceId));
      CurrentState = current;

      if (!(a_trigger is StartTrigger || a_trigger is AutoTrigger) && current.CurrentStatus != ExecutionStatus.Idle)
        throw new WorkflowOperationException(string.Format("Workflow instance {0} is not waiting ({1}).", InstanceId, current.CurrentStatus));

      if (a_trigger.Ticket != null && !a_trigger.Ticket.Equals(current.Ticket))
        throw new WorkflowOperationException(string.Format("The ticket {0} of workflow instance {1} is stale; the instance is at {2}.", a_trigger.Ticket, InstanceId, current.Ticket));

      var state = Workflow.Definition.FindState(current.CurrentOperation)
        ?? throw new InvalidStateException(string.Format("The definition has no state '{0}'.", current.CurrentOperation));

      // A start trigger runs the instance again from the start state, an automatic one moves it to its target; any
      // other trigger takes the action of its name.
      if (a_trigger is StartTrigger)
        return Step(current, Workflow.Definition.StartState, a_trigger);
      if (a_trigger is AutoTrigger auto)
        return Step(current, auto.TargetState, a_trigger);

      var action = state.Actions.FirstOrDefault(a_action => a_action.Code == a_trigger.Name)
        ?? throw new InvalidTriggerException(a_trigger.ToString(), string.Format("State '{0}' has no action '{1}'.", state.Name, a_trigger.Name));

      return Step(current, action.Target, a_trigger);
    }

    private IStateRepresentation Step(IStateRepresentation a_from, string a_target, ITrigger a_trigger)
    {
      var definition = Workflow.Definition;
      var target = definition.FindState(a_target) ?? throw new InvalidStateException(string.Format("The definition has no state '{0}'.", a_target));
      var status = target.Actions.Count == 0 ? ExecutionStatus.Completed : ExecutionStatus.Idle;
      var next = new StateRepresentation(InstanceId, target.Name, status, Guid.NewGuid().ToString("N"), a_from.GetVariables());
      foreach (var info in a_from.TrackingData.Info)
        next.TrackingData.Info[info.Key] = info.Value;
      if (a_trigger?.UserId != null)
        next.TrackingData.Info["TriggeredBy"] = a_trigger.UserId;

      m_transactionService?.Begin();
      try
      {
        BeforeOperation?.Invoke(this, new StateEventArgs(a_from, a_trigger));
        if (m_abortRequested)
          throw new WorkflowAbortedException(string.Format("Workflow instance {0} was aborted.", InstanceId));

        CurrentState = next;
        StateChanged?.Invoke(this, new StateEventArgs(next, a_trigger));
        AfterOperation?.Invoke(this, new StateEventArgs(next, a_trigger));
        m_transactionService?.Commit();
      }
      catch (Exception ex)
      {
        m_transactionService?.Rollback();
        OperationException?.Invoke(this, new StateEventArgs(a_from, a_trigger, ex));
        if (m_abortRequested)
          ExecutionAborted?.Invoke(this, new StateEventArgs(a_from, a_trigger, ex));
        throw;
      }

      TransactionCommitted?.Invoke(this, new StateEventArgs(next, a_trigger));
      if (a_trigger != null)
        AfterOperationClean?.Invoke(this, new StateEventArgs(next, a_trigger));
      if (status == ExecutionStatus.Completed)
        AfterCompleted?.Invoke(this, new StateEventArgs(next, a_trigger));
      return next;
    }
  }

}

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// Creates the state machines of instances.
  /// </summary>
  public interface IStateMachineFactory
  {
    StateMachine Create(IWorkflow a_workflow, Guid a_instanceId);
  }

  /// <summary>
  /// Creates state machines with a transaction service and the subscribers made for each instance.
  /// </summary>
  public sealed class StateMachineFactory : IStateMachineFactory
  {
    private readonly Func<IWorkflow, Guid, ITransactionService> m_transactionService;
    private readonly ICollection<Func<IWorkflow, Guid, IEventSubscriber>> m_subscribers;

    public StateMachineFactory(Func<IWorkflow, Guid, ITransactionService> a_transactionService, ICollection<Func<IWorkflow, Guid, IEventSubscriber>> a_subscribers)
    {
      m_transactionService = a_transactionService;
      m_subscribers = a_subscribers;
    }

    public StateMachine Create(IWorkflow a_workflow, Guid a_instanceId)
    {
      return new StateMachine(a_workflow, a_instanceId, m_transactionService?.Invoke(a_workflow, a_instanceId),
        m_subscribers.Select(a_subscriber => a_subscriber(a_workflow, a_instanceId)).ToList());
    }
  }

  /// <summary>
  /// Starts and continues instances.
  /// </summary>
  public interface IWorkflowInvoker
  {
    /// <summary>
    /// Raised with each state machine the invoker creates, before it runs.
    /// </summary>
    event EventHandler<StateMachineEventArgs> StateMachineCreated;

    IStateRepresentation Start(IWorkflow a_workflow, Guid a_instanceId, IDictionary<string, object> a_data);

    IStateRepresentation Continue(IWorkflow a_workflow, Guid a_instanceId, ITrigger a_trigger);
  }

  /// <summary>
  /// Starts and continues instances on state machines of its factory.
  /// </summary>
  public sealed class WorkflowInvoker : IWorkflowInvoker
  {
    private readonly IStateMachineFactory m_factory;

    public WorkflowInvoker(IStateMachineFactory a_factory)
    {
      m_factory = a_factory;
    }

    public event EventHandler<StateMachineEventArgs> StateMachineCreated;

    public IStateRepresentation Start(IWorkflow a_workflow, Guid a_instanceId, IDictionary<string, object> a_data)
    {
      return Create(a_workflow, a_instanceId).Start(a_data);
    }

    public IStateRepresentation Continue(IWorkflow a_workflow, Guid a_instanceId, ITrigger a_trigger)
    {
      return Create(a_workflow, a_instanceId).Continue(a_trigger);
    }

    private StateMachine Create(IWorkflow a_workflow, Guid a_instanceId)
    {
      var machine = m_factory.Create(a_workflow, a_instanceId);
      StateMachineCreated?.Invoke(this, new StateMachineEventArgs(machine));
      return machine;
    }
  }
}
