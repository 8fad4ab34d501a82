using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Activation
{
  /// <summary>
  /// What starting a workflow instance takes: the instance, the definition version, the user, how it is run and the
  /// instance's input data.
  /// </summary>
  [Serializable]
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class WorkflowActivationParameters
  {
    /// <summary>
    /// A new instance of the definition version, run the default way with normal priority and no input data.
    /// </summary>
    public WorkflowActivationParameters(Guid a_versionId, string a_userId)
      : this(Guid.NewGuid(), a_versionId, a_userId, WorkflowInvokeType.Default, Priority.Normal, null)
    {
    }

    /// <summary>
    /// A new instance run the given way, with normal priority and no input data.
    /// </summary>
    public WorkflowActivationParameters(Guid a_versionId, string a_userId, WorkflowInvokeType a_invokeType)
      : this(Guid.NewGuid(), a_versionId, a_userId, a_invokeType)
    {
    }

    /// <summary>
    /// The instance given, run the given way, with normal priority and no input data.
    /// </summary>
    public WorkflowActivationParameters(Guid a_instanceId, Guid a_versionId, string a_userId, WorkflowInvokeType a_invokeType)
      : this(a_instanceId, a_versionId, a_userId, a_invokeType, Priority.Normal, null)
    {
    }

    /// <summary>
    /// A new instance with the data given.
    /// </summary>
    public WorkflowActivationParameters(Guid a_versionId, string a_userId, WorkflowInvokeType a_invokeType, Priority a_priority,
      IDictionary<string, object> a_data, Guid? parentInstanceId = null, string parentOperation = null)
      : this(Guid.NewGuid(), a_versionId, a_userId, a_invokeType, a_priority, a_data, parentInstanceId, parentOperation)
    {
    }

    public WorkflowActivationParameters(Guid a_instanceId, Guid a_versionId, string a_userId, WorkflowInvokeType a_invokeType, Priority a_priority,
      IDictionary<string, object> a_data, Guid? parentInstanceId = null, string parentOperation = null)
    {
      InstanceId = a_instanceId;
      VersionId = a_versionId;
      UserId = a_userId;
      InvokeType = a_invokeType;
      Priority = a_priority;
      Data = a_data;
      ParentInstanceId = parentInstanceId;
      ParentOperation = parentOperation;
    }

    [DataMember]
    public Guid InstanceId { get; set; }

    [DataMember]
    public Guid VersionId { get; set; }

    [DataMember]
    public string UserId { get; set; }

    [DataMember]
    public WorkflowInvokeType InvokeType { get; set; }

    [DataMember]
    public Priority Priority { get; set; }

    /// <summary>
    /// Gets or sets the instance's input data by variable name; may be <see langword="null"/>.
    /// </summary>
    [DataMember]
    public IDictionary<string, object> Data { get; set; }

    [DataMember]
    public Guid? ParentInstanceId { get; set; }

    [DataMember]
    public string ParentOperation { get; set; }

    /// <summary>
    /// Gets the input data, empty when there is none.
    /// </summary>
    public IDictionary<string, object> GetData()
    {
      return Data ?? new Dictionary<string, object>();
    }

    public override string ToString()
    {
      return string.Format("Instance {0}, version {1}, user {2}, {3}, {4}", InstanceId, VersionId, UserId, InvokeType, Priority);
    }
  }
}
