namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using RentaRel.BusinessPlatform.DataModule;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
  using RentaRel.Framework.Log;
  using RentaRel.Framework.Serialization;

  /// <summary>
  /// Workflow activation parameters persister.
  /// </summary>
  internal sealed class WorkflowActivationRequestPersister : IWorkflowActivationRequestPersister
  {
    #region Public methods

    /// <summary>
    /// Saves activation paramaters.
    /// </summary>
    /// <param name="a_activationParameters"></param>
    public void Save(WorkflowActivationParameters a_activationParameters)
    {
    }

    /// <summary>
    /// Updates status.
    /// </summary>
    public void UpdateStatus(Guid a_instanceId, Exception a_exception = null)
    {
    }

    /// <summary>
    /// Assigns ownership to instance.
    /// </summary>
    public void UpdateOwner(Guid a_instanceId)
    {
    }

    /// <summary>
    /// Returns activation request status.
    /// </summary>
    public WorkflowActivationStatus? GetStatus(Guid a_instanceId)
    {
      // This always reports New. Both create services therefore take the start path.
      return WorkflowActivationStatus.New;
    }

    /// <summary>
    /// Returns workflow instance data.
    /// </summary>
    public IDictionary<string, object> GetData(Guid a_instanceId)
    {
      // Returns no data for any instance.
      return null;
    }

    /// <summary>
    /// Returns workflow activation request data.
    /// </summary>
    public Tuple<Guid, string> GetVersion(Guid a_instanceId)
    {
      // Returns no version for any instance.
      return null;
    }

    public string GetException(Guid a_instanceId)
    {
      return null;
    }

    public DateTime GetDateAdded(Guid a_instanceId)
    {
      // Returns the current time rather than a stored value.
      return DateTime.UtcNow;
    }

    public Tuple<Guid?, string> GetParent(Guid a_instanceId)
    {
      return null;
    }

    public IEnumerable<WorkflowActivationParameters> GetParameters(IEnumerable<Guid> a_instanceIds)
    {
      // These iterators yield nothing, whatever the input.
      yield break;
    }

    public IEnumerable<WorkflowActivationParameters> GetExpired(Guid? a_ownerId = null)
    {
      yield break;
    }

    #endregion
  }
}
