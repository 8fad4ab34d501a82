/*
 * Extends the shared registrations for the in-process workflow runtime. It binds the persistence
 * and tracking data context factories, WCF proxies and user actions, plus activation persisters,
 * state machine factories, activators and invokers, each in a "wsm" and an "msm" variant. A
 * composite activator picks the activator for a (WorkflowInvokeType, family) pair, and unnamed
 * registrations default to the "wsm" variants. The runtime configuration is resolved once during
 * Initialize, and the factories registered afterwards reuse that one instance.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activities;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl;
using ServiceMonitorDataAccess = RentaRel.Framework.Data.ADO.ADODataContextFactory;
using System;
using RentaRel.BusinessPlatform.Common.Web.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
	/// <summary>
	/// Workflow base component runtime implementation.
	/// </summary>
	public abstract class WorkflowRuntimeComponent : WorkflowBaseComponent
	{
		#region Implementation of interface IApplicationComponent

		/// <see cref="IApplicationComponent.Initialize()"/>
		public override void Initialize()
		{
			// The shared registrations must exist first, because factories registered here resolve
			// services registered there.
			base.Initialize();
			// Each resolution builds a new ADODataContextFactory. Its delegate looks up
			// DataContext.Current() whenever a connection is needed, not when the factory is
			// registered.
			ObjectBuilder.RegisterFactory<IDataContextFactory>("WORKFLOW_PERSISTENCE", c => new ADODataContextFactory(() => DataContext.Current().Cast<IConnectionDataContext>()));

			ObjectBuilder.RegisterType<IDataContextFactory, ServiceMonitorDataAccess>("WORKFLOW_TRACKING", Scope.Singleton);

			ObjectBuilder.RegisterType<IWcfServiceProxyFactory, WcfServiceProxyFactory>(Scope.Singleton);

			//  user service
			ObjectBuilder.RegisterFactory<IWorkflowUserAction>(c => new WorkflowUserActionComposite(ObjectBuilder.GetInstance<IWorkflowServicesConfiguration>(), new Dictionary<WorkflowInvokeType, IWorkflowUserAction>
			{
				[WorkflowInvokeType.InProc] = ObjectBuilder.GetInstance<WorkflowInProcUserAction>(),
				[WorkflowInvokeType.Remote] = ObjectBuilder.GetInstance<WorkflowRemoteUserAction>()
			}));
			ObjectBuilder.RegisterType<ISubWorkflowCreator, SubWorkflowCreator>();

			//  activation
			ObjectBuilder.RegisterFactory<IWorkflowActivationRequestPersister>("wsm", c => ObjectBuilder.GetInstance<ExtendedWorkflowActivationRequestPersister>());
			ObjectBuilder.RegisterFactory<IWorkflowActivationRequestPersister>("msm", c => ObjectBuilder.GetInstance<WorkflowActivationRequestPersister>());
			// This call resolves IWorkflowServicesRuntimeConfiguration immediately, so it must
			// already be registered when Initialize runs. Both state machine lambdas below capture
			// this single instance.
			var servicesConfiguration = ObjectBuilder.GetInstance<IWorkflowServicesRuntimeConfiguration>();
			//  state machine
			ObjectBuilder.RegisterFactory<IStateMachineFactory>(
				"wsm",
				c => new StateMachineFactory(servicesConfiguration.TransactionService, servicesConfiguration.ExtendedEventSubscribers));

			// Both families share the same TransactionService, but "msm" machines receive
			// EventSubscribers while "wsm" machines receive ExtendedEventSubscribers.
			ObjectBuilder.RegisterFactory<IStateMachineFactory>(
				"msm",
				c => new StateMachineFactory(servicesConfiguration.TransactionService, servicesConfiguration.EventSubscribers));

			// The activator map is built inside the factory, so each resolution of
			// IWorkflowActivator creates fresh in-proc activators. Each in-proc activator pairs
			// the persister and create service of its own family. Both Remote keys get
			// WorkflowRemoteActivator, resolved separately for each entry.
			ObjectBuilder.RegisterFactory<IWorkflowActivator>(
				c => new WorkflowCompositeActivator(
					ObjectBuilder.GetInstance<VersionServer.IVersionServerService>(),
					new Dictionary<Tuple<WorkflowInvokeType, string>, IWorkflowActivator>
					{
						[Tuple.Create(WorkflowInvokeType.InProc, "wsm")] = new WorkflowInProcActivator(ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm"), ObjectBuilder.GetInstance<IWorkflowCreateService>("wsm")),
						[Tuple.Create(WorkflowInvokeType.InProc, "msm")] = new WorkflowInProcActivator(ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("msm"), ObjectBuilder.GetInstance<IWorkflowCreateService>("msm")),
						[Tuple.Create(WorkflowInvokeType.Remote, "wsm")] = ObjectBuilder.GetInstance<WorkflowRemoteActivator>(),
						[Tuple.Create(WorkflowInvokeType.Remote, "msm")] = ObjectBuilder.GetInstance<WorkflowRemoteActivator>(),
						// The runtime's own activations (an error handling workflow's) run here, as in-proc ones.
						[Tuple.Create(WorkflowInvokeType.Default, "wsm")] = new WorkflowInProcActivator(ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm"), ObjectBuilder.GetInstance<IWorkflowCreateService>("wsm")),
						[Tuple.Create(WorkflowInvokeType.Default, "msm")] = new WorkflowInProcActivator(ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("msm"), ObjectBuilder.GetInstance<IWorkflowCreateService>("msm"))
					}));

			// Unnamed IStateMachineFactory and persister requests are forwarded to the "wsm"
			// registrations, so callers that give no family get the "wsm" behaviour.
			ObjectBuilder.RegisterFactory<IStateMachineFactory>(c => ObjectBuilder.GetInstance<IStateMachineFactory>("wsm"));
			ObjectBuilder.RegisterFactory<IWorkflowActivationRequestPersister>(c => ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>("wsm"));

			// Each invoker wraps the state machine factory of its own family.
			ObjectBuilder.RegisterFactory<IWorkflowInvoker>("wsm", c => new WorkflowInvoker(ObjectBuilder.GetInstance<IStateMachineFactory>("wsm")));
			ObjectBuilder.RegisterFactory<IWorkflowInvoker>("msm", c => new WorkflowInvoker(ObjectBuilder.GetInstance<IStateMachineFactory>("msm")));
			// An unnamed IWorkflowInvoker request also uses the "wsm" state machine factory.
			ObjectBuilder.RegisterFactory<IWorkflowInvoker>(c => new WorkflowInvoker(ObjectBuilder.GetInstance<IStateMachineFactory>("wsm")));
		}

		#endregion
	}
}
