// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// Something that follows a state machine's events (persistence, tracking, locking, logging).
  /// </summary>
  public interface IEventSubscriber
  {
    void Subscribe(IStateMachine a_machine);
  }

  /// <summary>
  /// Runs one instance of a workflow, step by step, raising an event at each point of a step.
  /// </summary>
  public interface IStateMachine
  {
    Guid InstanceId { get; }

    IWorkflow Workflow { get; }

    IStateRepresentation CurrentState { get; }

    event EventHandler<StateEventArgs> BeforeStart;
    event EventHandler<StateEventArgs> BeforeOperation;
    event EventHandler<StateEventArgs> AfterOperation;
    event EventHandler<StateEventArgs> StateChanged;
    event EventHandler<StateEventArgs> TransactionCommitted;
    event EventHandler<StateEventArgs> AfterOperationClean;
    event EventHandler<StateEventArgs> AfterCompleted;
    event EventHandler<StateEventArgs> OperationException;
    event EventHandler<StateEventArgs> ExecutionAborted;
    event EventHandler<StateEventArgs> ExecutionStopped;

    /// <summary>
    /// Asks the running step to abort; the instance ends as stopped by an error.
    /// </summary>
    void RequestAbort();
  }

  /// <summary>
  /// Keeps an instance's state in the database.
  /// </summary>
  public interface IPersistenceService
  {
    Guid InstanceId { get; }

    /// <summary>
    /// Gets the instance's current ticket; <see cref="Ticket.Empty"/> when there is no such instance.
    /// </summary>
    Ticket GetTicket();

    /// <summary>
    /// Loads the instance's state; <see langword="null"/> when there is no such instance.
    /// </summary>
    IStateRepresentation LoadState();

    /// <summary>
    /// Gets the id of the snapshot the instance runs.
    /// </summary>
    Guid? GetTypeId();

    /// <summary>
    /// Writes the state.
    /// </summary>
    void SaveState(IStateRepresentation a_state);
  }

  /// <summary>
  /// Writes an instance's steps to the tracking.
  /// </summary>
  public interface ITrackingService
  {
    Guid InstanceId { get; }

    void SaveWorkflowEvent(IStateRepresentation a_state, ExecutionStatus a_status);

    /// <summary>
    /// Reads the data of all the instance's steps.
    /// </summary>
    IEnumerable<ITrackingEventData> ReadEventsData();

    /// <summary>
    /// Reads the data of the steps given.
    /// </summary>
    IEnumerable<ITrackingEventData> ReadEventsData(long[] a_trackingIds);

    ITrackingEventData ReadEventData(long a_trackingId);
  }

  /// <summary>
  /// Reads and keeps an instance's status and errors in the monitor.
  /// </summary>
  public interface ILockService
  {
    Guid InstanceId { get; }

    ExecutionStatus GetStatus();

    string GetException();
  }

  /// <summary>
  /// Runs the writes of a step in one transaction.
  /// </summary>
  public interface ITransactionService
  {
    void Begin();

    void Commit();

    void Rollback();
  }

  /// <summary>
  /// A step written to the tracking.
  /// </summary>
  public interface ITrackingEvent
  {
    long Id { get; }

    string Operation { get; }

    ExecutionStatus Status { get; }

    DateTime Date { get; }

    /// <summary>
    /// Gets whether the step has data stored with it.
    /// </summary>
    bool HasData { get; }
  }

  /// <summary>
  /// The data of a tracked step.
  /// </summary>
  public interface ITrackingEventData
  {
    long Id { get; }

    string Input { get; }

    string Output { get; }

    string Error { get; }

    IReadOnlyDictionary<string, object> Info { get; }

    /// <summary>
    /// Gets the stored bytes of the data.
    /// </summary>
    ICollection<byte> Blob { get; }
  }
}
