/*
 * Configures the server-side workflow component, which extends the shared registrations. Here user
 * actions and activation go through the remote implementations, and persistence and tracking get
 * singleton ADO factories and hierarchical composite context managers. Initialize then opens one
 * WCF host for six workflow services, and TearDown disposes that host.
 */
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.BusinessPlatform.Core.Modules;
using WcfHost = RentaRel.archITekt.Core.ServiceModel.ServiceHostAdapter;
using RentaRel.BusinessPlatform.Workflow.Services.Debugger;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Workflow.Services.Communication;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Impl;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl;
using RentaRel.BusinessPlatform.Workflow.Operations;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor;
using RentaRel.BusinessPlatform.Workflow.Services.Activities;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
	/// <summary>
	/// Workflow server side platform component.
	/// </summary>
	[PlatformComponentMetadata(PlatformModule.WorkflowServices, PlatformElementType.ServicesLayer, ApplicationComponentSource.Application, PlatformModule.Guts, PlatformModule.BusinessServices)]
	internal sealed class WorkflowServicesComponent : WorkflowBaseComponent
	{
		/// <summary>
		/// This field is assigned only in Initialize, so TearDown relies on Initialize having run
		/// first.
		/// </summary>
		private WcfHost m_host;

		#region Implementation of interface IApplicationComponent

		/// <see cref="IApplicationComponent.Initialize()"/>
		public override void Initialize()
		{
			base.Initialize();

			//  user service
			ObjectBuilder.RegisterType<IWorkflowUserAction, WorkflowRemoteUserAction>();

			//  activation
			ObjectBuilder.RegisterType<IWorkflowActivator, WorkflowRemoteActivator>();
			// Unlike the runtime component, this binds the extended persister directly rather than
			// choosing between "wsm" and "msm" variants.
			ObjectBuilder.RegisterType<IWorkflowActivationRequestPersister, ExtendedWorkflowActivationRequestPersister>();

			// The factory names match the data context entries added by the base component, and
			// each gets its own singleton.
			ObjectBuilder.RegisterType<IDataContextFactory, ADODataContextFactory>("WORKFLOW_PERSISTENCE", Scope.Singleton);
			ObjectBuilder.RegisterType<IDataContextFactory, ADODataContextFactory>("WORKFLOW_TRACKING", Scope.Singleton);

			// Hierarchical scope applies to each manager. Each one combines a
			// ServiceModelDataContextManager with a SimpleDataContextManager through the composite
			// type.
			ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<ServiceModelDataContextManager, SimpleDataContextManager>>("WORKFLOW_PERSISTENCE", Scope.Hierarchical);
			ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<ServiceModelDataContextManager, SimpleDataContextManager>>("WORKFLOW_TRACKING", Scope.Hierarchical);

			//  setting up services
			m_host = new WcfHost(
				typeof(WorkflowDebuggerService),
				typeof(WorkflowInstanceOperationsService),
				typeof(WorkflowProcessMonitorService),
				typeof(WorkflowTrackingMonitorService),
				typeof(WorkflowDefinitionInfoService),
				typeof(WorkflowRuntimeCommunicationService))

				.ConfigureCertificateBehavior(typeof(WorkflowRuntimeCommunicationService))
				.AddDefaultServiceEndpoints<IWorkflowDebuggerService>()
				.AddDefaultServiceEndpoints<IWorkflowInstanceOperationsService>()
				.AddDefaultServiceEndpoints<IWorkflowProcessMonitorService>()
				.AddDefaultServiceEndpoints<IWorkflowTrackingMonitorService>()
				.AddDefaultServiceEndpoints<IWorkflowDefinitionInfoService>()
				.AddInternalServiceEndpoints<IWorkflowRuntimeCommunicationService>()
				.Open();
		}

		/// <see cref="IApplicationComponent.TearDown()"/>
		public override void TearDown()
		{
			// The host is closed before the base TearDown runs, so no services accept calls while
			// the rest of teardown proceeds.
			m_host.Dispose();
			base.TearDown();
		}

		#endregion
	}
}
