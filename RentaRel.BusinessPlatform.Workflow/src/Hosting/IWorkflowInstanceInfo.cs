using System;

namespace RentaRel.BusinessPlatform.Workflow.Hosting
{
  /// <summary>
  /// An instance loaded in a runtime.
  /// </summary>
  public interface IWorkflowInstanceInfo
  {
    Guid InstanceId { get; }

    /// <summary>
    /// Gets when the instance was loaded (UTC).
    /// </summary>
    DateTime Loaded { get; }

    /// <summary>
    /// Gets the state the instance is at.
    /// </summary>
    string CurrentPosition { get; }
  }
}
