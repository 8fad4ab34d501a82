/*
 * Default workflow services settings: snapshot and tracking compression options plus three factory
 * delegates that build persistence, tracking and lock services for a given workflow and instance
 * id. Each delegate defaults to a static method that resolves its serializer or compression helper
 * through ObjectBuilder on every call, so each invocation yields a new service object. Callers may
 * replace a delegate through its setter. Constructing any instance, including the Studio and
 * runtime subclasses, registers WorkflowNavigationData with NavigationServiceKnownTypes.
 */
using System;
using System.IO.Compression;
using System.ServiceModel;
using RentaRel.archITekt.Core.Composition;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Workflow.Services.StateMachine;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using RentaRel.WorkflowStateMachine.Impl.Tracking;
using RentaRel.WorkflowStateMachine.Impl.Tracking.Compression;

namespace RentaRel.BusinessPlatform.Workflow.Services.Configuration
{
    [ServiceHostConfigMetadata(typeof(IWorkflowServicesConfiguration))]
    internal class WorkflowServicesConfiguration : IWorkflowServicesConfiguration
    {
        public WorkflowServicesConfiguration()
        {
            NavigationServiceKnownTypes.RegisterKnownTypes(typeof(WorkflowNavigationData));
        }

        /// <summary>
        /// Snapshots are not compressed by default; the setter lets configuration change this.
        /// </summary>
        public CompressionLevel SnapshotCompressionLevel { get; set; }
            = CompressionLevel.NoCompression;

        /// <summary>
        /// CompressionMode is fully qualified because System.IO.Compression, imported above,
        /// defines its own CompressionMode. The value combines the Deflate and Local flags.
        /// </summary>
        public CompressionParameters TrackingCompressionParameters { get; } = new CompressionParameters
        {
            Mode = WorkflowStateMachine.Impl.Tracking.Compression.CompressionMode.Deflate | WorkflowStateMachine.Impl.Tracking.Compression.CompressionMode.Local
        };

        public Func<IWorkflow, Guid, IExtendedPersistenceService> PersistenceService { get; set; }
            = GetPersistenceService;

        public Func<IWorkflow, Guid, IExtendedTrackingService> TrackingService { get; set; }
            = GetTrackingService;

        public Func<IWorkflow, Guid, IExtendedLockService> LockService { get; set; }
            = GetLockService;

        /// <summary>
        /// These factories are protected static so that WorkflowServicesRuntimeConfiguration can
        /// list them directly in its ExtendedEventSubscribers collection.
        /// </summary>
        protected static IExtendedPersistenceService GetPersistenceService(IWorkflow a_workflow, Guid a_instanceId)
        {
            var dataSerializer = ObjectBuilder.GetInstance<IStateDataSerializer>();
            return new ExtendedPersistenceService(a_workflow, a_instanceId, dataSerializer);
        }

        protected static IExtendedTrackingService GetTrackingService(IWorkflow a_workflow, Guid a_instanceId)
        {
            var dataSerializer = ObjectBuilder.GetInstance<ITrackingDataSerializer>();
            var dataCompressionService = ObjectBuilder.GetInstance<ITrackingDataCompressionService>();
            return new ExtendedCompressedTrackingService(a_workflow, a_instanceId, dataSerializer, dataCompressionService);
        }

        protected static IExtendedLockService GetLockService(IWorkflow a_workflow, Guid a_instanceId)
        {
            return new ExtendedLockService(a_workflow, a_instanceId);
        }
    }

    /// <summary>
    /// Same settings as the base class; only the metadata differs, registering it for
    /// ArchitektMode.Studio.
    /// </summary>
    [ArchitektConfigMetadata(ArchitektMode.Studio, typeof(IWorkflowServicesConfiguration))]
    internal class WorkflowServicesStudioConfiguration : WorkflowServicesConfiguration
    {
        public WorkflowServicesStudioConfiguration()
        {
        }
    }
}
