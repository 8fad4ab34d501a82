using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// Where an activity of an instance runs: the instance, its current state and the tracking data of the step.
  /// </summary>
  public class ExecutionContext
  {
    public ExecutionContext(Guid a_instanceId, IStateRepresentation a_currentState)
    {
      InstanceId = a_instanceId;
      CurrentState = a_currentState;
    }

    public Guid InstanceId { get; }

    public IStateRepresentation CurrentState { get; }

    /// <summary>
    /// Gets the tracking data written with the current step.
    /// </summary>
    public TrackingData Tracking => CurrentState.TrackingData;
  }
}
