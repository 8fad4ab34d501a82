/*
 * Configures NLB for a workflow client: it pairs a web and a simple data context manager for
 * WORKFLOW_TASKS and registers the client's environment, timeout, diagnostic and heartbeat
 * services and devices. When no services host address is configured, it logs a warning and stops
 * after those registrations, so no start handler is attached. Otherwise a ComponentsInitialized
 * handler resolves the IEnvironment, starts its devices and starts the diagnostic service.
 * TearDown checks the same address, so it only stops and disposes what the handler could have
 * started.
 */
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activities;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data.Web;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB
{
    [PlatformComponentMetadata(PlatformModule.Workflow, PlatformElementType.WorkflowClient, ApplicationComponentSource.Kernel, new[] { PlatformModule.Core })]
    public class NLBWebComponent : NLBBaseComponent
    {
        private DiagnosticService _diagnosticService;
        private IEnvironment _environment;

        public override void Initialize()
        {
            base.Initialize();
            ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<WebDataContextManager, SimpleDataContextManager>>("WORKFLOW_TASKS");

            // Created before the address check, so the field is set on both paths through
            // Initialize.
            _diagnosticService = new DiagnosticService();
            ObjectBuilder.RegisterType<IComponentInfoService, ClientInfoService>(Scope.Prototype);
            ObjectBuilder.RegisterInstance<IDiagnosticService>(_diagnosticService);
            ObjectBuilder.RegisterType<ComponentAvailabilityThread, ComponentAvailabilityThread>(Scope.Singleton);
            ObjectBuilder.RegisterType<IEnvironment, ClientEnvironment>(Scope.Prototype);
            ObjectBuilder.RegisterType<IActivityTimeoutService, ActivityTimeoutService>(Scope.Prototype);
            ObjectBuilder.RegisterType<IComponentsDiagnosticInfoProvider, NLB.Services.ComponentsDiagnosticInfoProvider>(Scope.Prototype);
            ObjectBuilder.RegisterType<HeartBeatDevice, HeartBeatDevice>(Scope.Singleton);
            ObjectBuilder.RegisterType<ComponentDiagnosticDevice, ComponentDiagnosticDevice>(Scope.Singleton);

            var configuration = ObjectBuilder.GetInstance<IComponentConfiguration>();
            // Example: an empty ServicesHostAddress returns here with every type registered but no
            // ComponentsInitialized handler, so the devices and the diagnostic service are never
            // started.
            if (string.IsNullOrEmpty(configuration.ServicesHostAddress))
            {
                Logger.LogWarning("NLB", WorkflowServices.AdresHostaNieZostalSkonfigurowany);
                return;
            }
            Logger.LogInfo("NLB", WorkflowServices.AdresHosta0, null, configuration.ServicesHostAddress);
            var workerConfiguration = ObjectBuilder.GetInstance<IWorkerConfiguration>();
            if (!string.IsNullOrEmpty(workerConfiguration.WorkerName))
            {
                Logger.LogInfo("NLB", WorkflowServices.UstalonaNazwaWorkera0, null, workerConfiguration.WorkerName);
            }

            ApplicationComponentManager.ComponentsInitialized += (s, e) =>
                {
                    // The resolved environment is kept in a field so that TearDown stops the
                    // devices of this same object.
                    _environment = ObjectBuilder.GetInstance<IEnvironment>();
                    _environment.StartDevices();
                    _diagnosticService.Start();
                };
        }

        public override void TearDown()
        {
            // The address is read again from a newly resolved configuration; it must give the same
            // answer as in Initialize for the stop calls to match what was started.
            if (!string.IsNullOrEmpty(ObjectBuilder.GetInstance<IComponentConfiguration>().ServicesHostAddress))
            {
                _diagnosticService.Stop();
                // _environment stays null if TearDown runs before ComponentsInitialized has fired,
                // and the device stop is skipped then.
                if (_environment != null)
                {
                    _environment.StopDevices();
                }
                DisposeObject(ObjectBuilder.GetInstance<HeartBeatDevice>());
                DisposeObject(ObjectBuilder.GetInstance<ComponentDiagnosticDevice>());
            }
            // ComponentAvailabilityThread is registered on both paths, so it is disposed
            // regardless of the address.
            DisposeObject(ObjectBuilder.GetInstance<ComponentAvailabilityThread>());
            base.TearDown();
        }
    }
}
