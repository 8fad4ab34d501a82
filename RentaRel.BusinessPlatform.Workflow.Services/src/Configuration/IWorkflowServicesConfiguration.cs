namespace RentaRel.BusinessPlatform.Workflow.Services.Configuration
{
  using System;
  using System.IO.Compression;
  using RentaRel.BusinessPlatform.Workflow.Services.StateMachine;
  using RentaRel.Framework.Composition.Configuration;
  using RentaRel.WorkflowStateMachine;
  using RentaRel.WorkflowStateMachine.Impl.Tracking.Compression;

  /// <summary>
  /// Configuration shared by the process services, including factories that are called once per
  /// workflow and instance id.
  /// </summary>
  public interface IWorkflowServicesConfiguration : IApplicationConfiguration
  {
    /// <summary>
    /// Compression level for snapshots which will be persisted.
    /// </summary>
    CompressionLevel SnapshotCompressionLevel { get; set; }

    /// <summary>Tracking storage compression parameters.</summary>
    CompressionParameters TrackingCompressionParameters { get; }

    /// <summary>Persistence service factory.</summary>
    Func<IWorkflow, Guid, IExtendedPersistenceService> PersistenceService { get; set; }

    /// <summary>Tracking service factory.</summary>
    Func<IWorkflow, Guid, IExtendedTrackingService> TrackingService { get; set; }

    /// <summary>Lock service factory.</summary>
    Func<IWorkflow, Guid, IExtendedLockService> LockService { get; set; }
  }
}
