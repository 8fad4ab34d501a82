/*
 * Declares one operation: starting a sub-workflow within a running instance's execution context.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Workflow.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// Starts sub-workflows of a running instance.
  /// </summary>
  public interface ISubWorkflowCreator
  {
    /// <summary>
    /// Nothing is returned, so the caller chooses the new sub-workflow instance's id.
    /// </summary>
    void CreateAsynchronousSubworkflow(ExecutionContext a_executionContext, Guid a_subWorkflowDefinitionId, Guid a_subWorkflowInstanceId, IDictionary<string, object> a_subworkflowInputVariables);
  }
}
