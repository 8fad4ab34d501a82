namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// How a workflow is started or continued: in the calling process, or sent to a worker (as a request waited
  /// for, an asynchronous request, a message or in the background).
  /// </summary>
  public enum WorkflowInvokeType
  {
    Default = 0,
    InProc = 1,
    Remote = 2,
    Request = 3,
    AsyncRequest = 4,
    Message = 5,
    Background = 6,

    /// <summary>
    /// Run by the workflow logic in the caller's process (the start pages of the web site), as <see cref="InProc"/>.
    /// </summary>
    Logic = InProc
  }
}
