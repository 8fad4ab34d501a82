// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Runtime.Serialization;

namespace RentaRel.WorkflowStateMachine.Exceptions
{
  /// <summary>
  /// An operation of an instance failed.
  /// </summary>
  [Serializable]
  public class WorkflowOperationException : Exception
  {
    public WorkflowOperationException(string a_message) : base(a_message) { }

    public WorkflowOperationException(string a_message, Exception a_inner) : base(a_message, a_inner) { }

    protected WorkflowOperationException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
  }

  /// <summary>
  /// An instance is at a state its definition does not have.
  /// </summary>
  [Serializable]
  public class InvalidStateException : Exception
  {
    public InvalidStateException(string a_message) : base(a_message) { }

    protected InvalidStateException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
  }
}

namespace RentaRel.WorkflowStateMachine.Exceptions
{
  /// <summary>
  /// A trigger the state an instance is at does not take; <see cref="Trigger"/> is the trigger as text.
  /// </summary>
  [Serializable]
  public class InvalidTriggerException : WorkflowOperationException
  {
    public InvalidTriggerException(string a_trigger, string a_message) : base(a_message)
    {
      Trigger = a_trigger;
    }

    protected InvalidTriggerException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
    {
      Trigger = a_info.GetString("Trigger");
    }

    public string Trigger { get; }

    public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
    {
      base.GetObjectData(a_info, a_context);
      a_info.AddValue("Trigger", Trigger);
    }
  }

  /// <summary>
  /// A definition (or an instance against it) is not valid.
  /// </summary>
  [Serializable]
  public class WorkflowValidationException : Exception
  {
    public WorkflowValidationException(string a_message, Exception a_inner = null) : base(a_message, a_inner) { }

    protected WorkflowValidationException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
  }

  /// <summary>
  /// An instance was aborted while it ran.
  /// </summary>
  [Serializable]
  public class WorkflowAbortedException : Exception
  {
    public WorkflowAbortedException(string a_message) : base(a_message) { }

    protected WorkflowAbortedException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
  }

  /// <summary>
  /// The stored state of an instance could not be read.
  /// </summary>
  [Serializable]
  public class LoadWorkflowStateException : Exception
  {
    public LoadWorkflowStateException(string a_message, Exception a_inner = null) : base(a_message, a_inner) { }

    protected LoadWorkflowStateException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
  }
}
