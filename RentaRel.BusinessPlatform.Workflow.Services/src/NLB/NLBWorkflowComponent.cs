/*
 * Configures NLB for a workflow worker host. Besides the base registrations, it uses only a simple
 * data context manager for WORKFLOW_TASKS and registers the task collection, message handling,
 * report and close services, the worker's devices, and WorkerEnvironment as IEnvironment. Unlike
 * the service and client variants, this code attaches no ComponentsInitialized handler and starts
 * nothing itself. TearDown disposes the heartbeat, diagnostic and worker devices and the
 * availability thread before the base teardown.
 */
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activities;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB
{
    [PlatformComponentMetadata(PlatformModule.Workflow, PlatformElementType.WorkflowServicesHostWorkflow, ApplicationComponentSource.Kernel, new[] { PlatformModule.Core })]
    public class NLBWorkflowComponent : NLBBaseComponent
    {
        public override void Initialize()
        {
            base.Initialize();
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("WORKFLOW_TASKS");

            var configuration = ObjectBuilder.GetInstance<IComponentConfiguration>();
            // The host address is logged even when it is empty, because this variant does not
            // check it.
            Logger.LogInfo("NLB", WorkflowServices.AdresHosta0, null, configuration.ServicesHostAddress);
            var workerConfiguration = ObjectBuilder.GetInstance<IWorkerConfiguration>();
            if (!string.IsNullOrEmpty(workerConfiguration.WorkerName))
            {
                Logger.LogInfo("NLB", WorkflowServices.UstalonaNazwaWorkera0, null, workerConfiguration.WorkerName);
            }

            PrepareServices();
        }

        private void PrepareServices()
        {
            // WorkerDevice takes ITaskCollectionService and ITaskMessageHandlerService in its
            // constructor, so these registrations must be in place before the device is resolved.
            ObjectBuilder.RegisterType<ITaskCollectionService, TaskCollectionService>(Scope.Prototype);
            ObjectBuilder.RegisterType<ComponentAvailabilityThread, ComponentAvailabilityThread>(Scope.Singleton);
            ObjectBuilder.RegisterType<IComponentInfoService, WorkerInfoService>(Scope.Prototype);
            ObjectBuilder.RegisterType<IActivityTimeoutService, ActivityTimeoutService>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskMessageReportService, TaskMessageReportService>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskMessageHandlerService, TaskMessageHandlerService>(Scope.Prototype);
            ObjectBuilder.RegisterType<ITaskCloseService, TaskCloseService>(Scope.Prototype);
            // The devices are Scope.Singleton registrations. WorkerEnvironment takes
            // HeartBeatDevice, WorkerDevice and ComponentDiagnosticDevice as constructor
            // arguments, and TearDown resolves the same types to dispose them.
            ObjectBuilder.RegisterType<WorkerDevice, WorkerDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<HeartBeatDevice, HeartBeatDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<ComponentDiagnosticDevice, ComponentDiagnosticDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<IEnvironment, WorkerEnvironment>(Scope.Prototype);
        }

        public override void TearDown()
        {
            // WorkerDevice is disposed after the heartbeat and diagnostic devices; disposing it
            // also disposes the broker socket it opened.
            DisposeObject(ObjectBuilder.GetInstance<HeartBeatDevice>());
            DisposeObject(ObjectBuilder.GetInstance<ComponentDiagnosticDevice>());
            DisposeObject(ObjectBuilder.GetInstance<WorkerDevice>());
            DisposeObject(ObjectBuilder.GetInstance<ComponentAvailabilityThread>());
            base.TearDown();
        }
    }
}
