/*
 * Registers the workflow host's services in the ObjectBuilder container when the component
 * initializes, and disposes one data context manager on teardown. Initialize adds the workflow
 * scheduler, three named data context managers and an IDataAccess factory. It also adds workflow
 * create services, each built from the runtime, instance information, a named activation request
 * persister and the task close service.
 */
using System;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Runtime;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.Workflow.Host
{
    /// <summary>
    /// Declared for PlatformElementType.Service, the element type Program passes when it
    /// initializes components.
    /// </summary>
    [PlatformComponentMetadata(
    PlatformModule.ApplicationCore,
    PlatformElementType.Service,
    ApplicationComponentSource.CoreFramework,
    PlatformModule.Workflow,
    PlatformModule.Applications)]
    sealed class WorkflowComponent : WorkflowRuntimeComponent
    {
        public override void Initialize()
        {
            base.Initialize();

            ObjectBuilder.RegisterType<IWorkflowScheduler, SmartWorkflowSchedulerService>(Scope.Global);

            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("CONNECT_STRING");
            // IDataAccess is not bound to a type; resolving it delegates to the registered
            // IDataAccessFactory's Create.
            ObjectBuilder.RegisterFactory<IDataAccess>(c => ObjectBuilder.GetInstance<IDataAccessFactory>().Create());

            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("WORKFLOW_PERSISTENCE");
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("WORKFLOW_TRACKING");

            // Dependencies are looked up when the factory runs, not at registration. "wsm" and
            // "msm" differ only in which named activation request persister they receive.
            ObjectBuilder.RegisterFactory<IWorkflowCreateService>("wsm", (c) => new RuntimeWorkflowCreateService(
                ObjectBuilder.GetInstance<IWorkflowRuntime>(),
                ObjectBuilder.GetInstance<IWorkflowInstanceInformation>(),
                ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm"),
                ObjectBuilder.GetInstance<ITaskCloseService>()));

            ObjectBuilder.RegisterFactory<IWorkflowCreateService>("msm", (c) => new RuntimeWorkflowCreateService(
                ObjectBuilder.GetInstance<IWorkflowRuntime>(),
                ObjectBuilder.GetInstance<IWorkflowInstanceInformation>(),
                ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("msm"),
                ObjectBuilder.GetInstance<ITaskCloseService>()));

            // The unnamed default is built the same way as "wsm", with the "wsm" persister.
            ObjectBuilder.RegisterFactory<IWorkflowCreateService>(c => new RuntimeWorkflowCreateService(
                ObjectBuilder.GetInstance<IWorkflowRuntime>(),
                ObjectBuilder.GetInstance<IWorkflowInstanceInformation>(),
                ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm"),
                ObjectBuilder.GetInstance<ITaskCloseService>()));
        }

        public override void TearDown()
        {
            base.TearDown();

            // Only the manager registered as "CONNECT_STRING" is disposed here, and only if its
            // implementation is IDisposable; otherwise the as-cast yields null and nothing
            // happens.
            var disposableDataContextManager = ObjectBuilder.GetInstance<IDataContextManager>("CONNECT_STRING") as IDisposable;
            if (disposableDataContextManager != null)
                disposableDataContextManager.Dispose();
        }
    }
}
