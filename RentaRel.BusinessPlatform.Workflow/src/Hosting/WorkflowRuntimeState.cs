namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// The life of a workflow runtime.
  /// </summary>
  public enum WorkflowRuntimeState
  {
    Stopped,

    /// <summary>
    /// Started and running instances; <see cref="Running"/> names the same state.
    /// </summary>
    Started,

    /// <summary>
    /// The same state as <see cref="Started"/>, as those waiting for a working runtime name it.
    /// </summary>
    Running = Started,

    Stopping
  }
}
