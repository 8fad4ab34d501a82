// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;

namespace RentaRel.WorkflowStateMachine
{
  /// <summary>
  /// The data written to the tracking with the current step.
  /// </summary>
  [Serializable]
  public sealed class TrackingData
  {
    public IDictionary<string, object> Info { get; } = new Dictionary<string, object>();

    /// <summary>
    /// Gets the input written with the step (e.g. outgoing service messages).
    /// </summary>
    public string Input { get; private set; }

    /// <summary>
    /// Gets the output written with the step (e.g. service replies).
    /// </summary>
    public string Output { get; private set; }

    public string Error { get; set; }

    public void AddInput(string a_text)
    {
      Input = Input == null ? a_text : Input + Environment.NewLine + a_text;
    }

    public void AddOutput(string a_text)
    {
      Output = Output == null ? a_text : Output + Environment.NewLine + a_text;
    }
  }
}
