/*
 * Sets up the workflow runtime for web use by registering services with ObjectBuilder after the
 * base runtime component has set itself up. It registers the data context managers for persistence
 * and tracking, the workflow create services for the "wsm" and "msm" names plus an unnamed
 * default, and the monitor and definition-info services. The same file also holds schema name
 * constants for the workflow tables.
 */
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Web;
using RentaRel.Framework.Log;
using Unity;
using Unity.Lifetime;
using RentaRel.WorkflowStateMachine;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Communication;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Services.Tables;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    sealed class WorkflowWebComponent : WorkflowRuntimeComponent
    {
        public override void Initialize()
        {
            // The base setup runs first, so the registrations below are added after the runtime's
            // own.
            base.Initialize();

            // Web - self-contained, with universal DataContext support.
            ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<WebDataContextManager, SimpleDataContextManager>>("WORKFLOW_PERSISTENCE");
            // Persistence and tracking get the same composite manager type under two names, so
            // each name can be resolved on its own.
            ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<WebDataContextManager, SimpleDataContextManager>>("WORKFLOW_TRACKING");

            // Register the workflow create services.
            ObjectBuilder.RegisterFactory<IWorkflowCreateService>("wsm", c => new WebWorkflowCreateService(ObjectBuilder.GetInstance<IWorkflowInvoker>("wsm"), ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm")), null);
            ObjectBuilder.RegisterFactory<IWorkflowCreateService>("msm", c => new WebWorkflowCreateService(ObjectBuilder.GetInstance<IWorkflowInvoker>("msm"), ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("msm")), null);
            // The unnamed default create service is built from the "wsm" invoker and persister.
            // Each factory resolves its dependencies only when it runs, not while it is being
            // registered.
            ObjectBuilder.RegisterFactory<IWorkflowCreateService>(_ => new WebWorkflowCreateService(ObjectBuilder.GetInstance<IWorkflowInvoker>("wsm"), ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm")), null);

            // Initialize services.
            ObjectBuilder.RegisterType<IWorkflowDefinitionInfoService, WorkflowDefinitionInfoService>();
            // The monitor services are registered without a name, so they are resolved by
            // interface alone.
            ObjectBuilder.RegisterType<IWorkflowProcessMonitorService, WorkflowProcessMonitorService>();
            ObjectBuilder.RegisterType<IWorkflowTrackingMonitorService, WorkflowTrackingMonitorService>();
        }
    }
}

namespace RentaRel.BusinessPlatform.Workflow.Services.Tables
{
    public class Schema
    {
        /// <summary>
        /// Name of the data context for the workflow tasks tables.
        /// </summary>
        public const string WORKFLOW_TASKS_CONTEXT_NAME = "WORKFLOW_TASKS";
    }

    /// <summary>
    /// Extends the base workflow instance schema with extra column names for this platform.
    /// </summary>
    public class WorkflowInstance : RentaRel.WorkflowStateMachine.Impl.Database.Schema.WorkflowInstance
    {
        /// <summary>
        /// Every column name below starts with this prefix, so USER_ID is "WI_USER_ID".
        /// </summary>
        private const string PREFIX = "WI_";
        public const string PRIMARY_DATA_ELEMENT_TABLE = PREFIX + "PRIMARY_DATA_ELEMENT_TABLE";
        public const string PRIMARY_DATA_ELEMENT_ID = PREFIX + "PRIMARY_DATA_ELEMENT_ID";
        public const string PRIMARY_DATA_ELEMENT_VERSION_ID = PREFIX + "PRIMARY_DATA_ELEMENT_VERSION_ID";
        public const string USER_ID = PREFIX + "USER_ID";
        public const string FORM_ID = PREFIX + "FORM_ID";
        public const string NEXT_TIMER = PREFIX + "NEXT_TIMER";
    }
}
