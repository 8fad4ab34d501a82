/*
 * Declares a store of workflow activation requests keyed by instance id, with writes for saving a
 * request and changing its status or owner, and reads for single fields or batches of stored
 * parameters.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using RentaRel.BusinessPlatform.DataModule;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.Framework.Serialization;

  /// <summary>
  /// Stores activation requests, keyed by instance id.
  /// </summary>
  internal interface IWorkflowActivationRequestPersister
  {
    /// <summary>
    /// Takes the full parameters, while every other member takes only the instance id they carry.
    /// </summary>
    void Save(WorkflowActivationParameters a_activationParameters);
    /// <summary>
    /// RuntimeWorkflowCreateService passes the exception it caught while starting the workflow.
    /// </summary>
    void UpdateStatus(Guid a_instanceId, Exception a_exception = null);
    void UpdateOwner(Guid a_instanceId);
    /// <summary>
    /// Null means no request is stored for the instance.
    /// </summary>
    WorkflowActivationStatus? GetStatus(Guid a_instanceId);
    IDictionary<string, object> GetData(Guid a_instanceId);
    Tuple<Guid, string> GetVersion(Guid a_instanceId);
    string GetException(Guid a_instanceId);
    DateTime GetDateAdded(Guid a_instanceId);
    Tuple<Guid?, string> GetParent(Guid a_instanceId);
    IEnumerable<WorkflowActivationParameters> GetParameters(IEnumerable<Guid> a_instanceIds);
    IEnumerable<WorkflowActivationParameters> GetExpired(Guid? a_ownerId = null);
  }
}
