/*
 * Sets up the services host side of NLB. After the shared base registrations it pairs a
 * ServiceModel and a simple data context manager for WORKFLOW_TASKS, logs the listen address and
 * any worker name, and registers the queue, heartbeat and diagnostic services along with the
 * host's devices. Starting is deferred: a handler on
 * ApplicationComponentManager.ComponentsInitialized starts the diagnostic service and the NLB
 * environment service. TearDown stops both services, then disposes the queue service and each
 * device it resolves, so Initialize must have run first.
 */
using System;
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices.Components;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data.ServiceModel;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB
{
    [PlatformComponentMetadata(PlatformModule.Workflow, PlatformElementType.WorkflowServicesHostBusinessPlatform, ApplicationComponentSource.Kernel, new[] { PlatformModule.Core })]
    public class NLBServiceComponent : NLBBaseComponent
    {
        private NLBEnvironmentService m_nlbEnvironmentService;

        private DiagnosticService m_diagnosticService;

        public override void Initialize()
        {
            base.Initialize();
            // Registered under the WORKFLOW_TASKS key, the same name the base class gave the data
            // context and its ADO factory.
            ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<ServiceModelDataContextManager, SimpleDataContextManager>>("WORKFLOW_TASKS");
            var configuration = ObjectBuilder.GetInstance<IServicesHostConfiguration>();
            Logger.LogInfo("NLB", WorkflowServices.AdresNasluchiwania0, null, configuration.Address);
            var workerConfiguration = ObjectBuilder.GetInstance<IWorkerConfiguration>();
            if (!string.IsNullOrEmpty(workerConfiguration.WorkerName))
            {
                Logger.LogInfo("NLB", WorkflowServices.UstalonaNazwaWorkera0, null, workerConfiguration.WorkerName);
            }

            PrepareServices();
        }

        private void PrepareServices()
        {
            ObjectBuilder.RegisterType<PersistedTasksInitializationService, PersistedTasksInitializationService>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskMessageQueueService, TaskMessageQueueService>(Scope.Prototype);
            ObjectBuilder.RegisterType<IComponentInfoService, ServicesHostInfoService>(Scope.Prototype);
            ObjectBuilder.RegisterType<IHeartBeatService, HeartBeatService>(Scope.Prototype);
            // Created and registered as an instance, so the one object held in the field is the
            // one the ComponentsInitialized handler starts and TearDown stops.
            m_diagnosticService = new DiagnosticService();
            ObjectBuilder.RegisterInstance<IDiagnosticService>(m_diagnosticService);
            ObjectBuilder.RegisterType<IResponseReceivedNotificationService, ResponseReceivedNotificationService>(Scope.Prototype);
            // The devices are registered with Scope.Singleton, and TearDown resolves each of these
            // types again to dispose it.
            ObjectBuilder.RegisterType<PriorityQueueDevice, PriorityQueueDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<ComponentsDevice, ComponentsDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<TimerExpiredDevice, TimerExpiredDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<HeartBeatComponentsDevice, HeartBeatComponentsDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<DiagnosticDevice, DiagnosticDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<TaskMessageDevice, TaskMessageDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<ServicesHostDiagnosticDevice, ServicesHostDiagnosticDevice>(Scope.Singleton);
            m_nlbEnvironmentService = new NLBEnvironmentService();

            // The services are started from the ComponentsInitialized event rather than here, so
            // Initialize itself only registers and constructs objects; each Initialize call
            // attaches one more handler.
            ApplicationComponentManager.ComponentsInitialized += (s, e) =>
                {
                    m_diagnosticService.Start();
                    m_nlbEnvironmentService.Start();
                };
        }

        public override void TearDown()
        {
            // The environment service is stopped before the diagnostic service, and its field is
            // cleared afterwards. Both fields are set only by PrepareServices, so TearDown without
            // a prior Initialize would throw NullReferenceException.
            m_nlbEnvironmentService.Stop();
            m_nlbEnvironmentService = null;
            m_diagnosticService.Stop();
            // The as cast yields null when the queue service does not implement IDisposable, and
            // DisposeObject then does nothing.
            DisposeObject(ObjectBuilder.GetInstance<ITaskMessageQueueService>() as IDisposable);
            DisposeObject(ObjectBuilder.GetInstance<TimerExpiredDevice>());
            DisposeObject(ObjectBuilder.GetInstance<TaskMessageDevice>());
            DisposeObject(ObjectBuilder.GetInstance<PriorityQueueDevice>());
            DisposeObject(ObjectBuilder.GetInstance<ComponentsDevice>());
            DisposeObject(ObjectBuilder.GetInstance<HeartBeatComponentsDevice>());
            DisposeObject(ObjectBuilder.GetInstance<DiagnosticDevice>());
            DisposeObject(ObjectBuilder.GetInstance<ServicesHostDiagnosticDevice>());
            base.TearDown();
        }
    }
}
