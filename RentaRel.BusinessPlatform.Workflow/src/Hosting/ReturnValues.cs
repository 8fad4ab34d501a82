namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// What stopping an instance in the database gave (the stored procedure's result).
  /// </summary>
  public enum StopWorkflowInstanceReturnValues
  {
    Success = 0,
    StopRequestReceived = 1,
    WorkflowInstanceNotFound = 2
  }

  /// <summary>
  /// What resuming an instance in the database gave (the stored procedure's result).
  /// </summary>
  public enum ResumeWorkflowInstanceReturnValues
  {
    Success = 0,
    WorkflowInstanceStopped = 1,
    WorkflowInstanceNotFound = 2
  }
}
