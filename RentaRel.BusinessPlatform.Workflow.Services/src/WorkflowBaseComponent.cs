/*
 * Registers with ObjectBuilder the workflow services that both derived components share. These are
 * the definition serializer and version server content readers, snapshot and merge services, state
 * and tracking serializers, and service-model invokers and description providers filed under "wsm"
 * and "msm" names. It also adds the workflow data context entries, an XML auto-converter and a
 * function provider factory. Derived components call base.Initialize first and then add their own
 * runtime- or server-specific registrations, and TearDown does nothing at this level.
 */
using RentaRel.BusinessPlatform.Guts.SecurityFormulaManager;
using RentaRel.BusinessPlatform.Workflow.Activities;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Expression;
using RentaRel.BusinessPlatform.Workflow.Mappings;
using RentaRel.BusinessPlatform.Workflow.Operations;
using RentaRel.BusinessPlatform.Workflow.Services.Activities;
using RentaRel.BusinessPlatform.Workflow.Services.Operations.Impl;
using RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.MethodDescriptionProviders;
using RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers;
using RentaRel.BusinessPlatform.Workflow.Services.StateMachine;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data.Configuration;
using RentaRel.Framework.Serialization;
using RentaRel.VersionServer.Impl.Config;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.WorkflowStateMachine.Impl.Definition;
using RentaRel.WorkflowStateMachine.Impl.Persistence;
using RentaRel.WorkflowStateMachine.Impl.Tracking;
using RentaRel.WorkflowStateMachine.Impl.Tracking.Compression;

using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
	/// <summary>
	/// Workflow base component.
	/// </summary>
	public abstract class WorkflowBaseComponent : IApplicationComponent
	{

		#region IApplicationComponent Members

		/// <see cref="IApplicationComponent.Initialize()"/>
		public virtual void Initialize()
		{
			// The deserialization lambdas below do not capture the serializer. They resolve it
			// through GetInstance each time content is read, so this registration only has to
			// exist before content is deserialized. Each lambda reads the whole reader with
			// ReadToEnd and ignores the id argument.
			ObjectBuilder.RegisterType<IWorkflowDefinitionSerializer, WorkflowDefinitionSerializer>();

			//  register version server file formats
			ObjectBuilder.CurrentContainer.RegisterVersionServerContentDeserialization<IWorkflowSignature>((r, id) => ObjectBuilder.GetInstance<IWorkflowDefinitionSerializer>().DeserializeSignature(r.ReadToEnd()));
			// WorkflowDefinition content and the signature use separate serializer methods, so a
			// signature can be read without building a full definition.
			ObjectBuilder.CurrentContainer.RegisterVersionServerContentDeserialization<WorkflowDefinition>((r, id) => ObjectBuilder.GetInstance<IWorkflowDefinitionSerializer>().Deserialize(r.ReadToEnd()));
			// The extended definition comes from casting the result of the same Deserialize call.
			// If the content yields an object that is not an ExtendedWorkflowDefinition, the cast
			// throws InvalidCastException.
			ObjectBuilder.CurrentContainer.RegisterVersionServerContentDeserialization<ExtendedWorkflowDefinition>((r, id) => (ExtendedWorkflowDefinition)ObjectBuilder.GetInstance<IWorkflowDefinitionSerializer>().Deserialize(r.ReadToEnd()));

			//  activities service
			ObjectBuilder.RegisterType<IWorkflowSnapshotService, WorkflowSnapshotService>(Scope.Singleton);
			// Like the snapshot service above, the loader and the merge service are registered as
			// singletons, so one instance is shared by every resolution.
			ObjectBuilder.RegisterType<IWorkflowSnapshotLoader, WorkflowSnapshotLoader>(Scope.Singleton);
			ObjectBuilder.RegisterType<IWorkflowMergeService, WorkflowMergeService>(Scope.Singleton);

			ObjectBuilder.RegisterType<IWorkflowInstanceInformation, WorkflowInstanceInformation>();

			// Operations
			ObjectBuilder.RegisterType<IWorkflowInstanceOperationsService, WorkflowInstanceOperationsService>();

			//  state machine
			ObjectBuilder.RegisterType<IStateDataSerializer, DefaultStateDataSerializer>(Scope.Singleton);
			// The state and tracking serializers and the compression service are all singletons,
			// so every state machine resolves the same instances.
			ObjectBuilder.RegisterType<ITrackingDataSerializer, DefaultTrackingDataSerializer>(Scope.Singleton);
			ObjectBuilder.RegisterType<ITrackingDataCompressionService, ExtendedTrackingDataDeflateCompressionService>(Scope.Singleton);

			//  mappings data access
			ObjectBuilder.RegisterType<IMappingsDataAccessFactory, DataModuleDataAccesssFactory>("DataModuleDataAccesssFactory", Scope.Singleton);

			//  service model
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.IDynamicOperationInvoker, StartWorkflowOperationInvoker>("wsmStart");
			// Each invoker is looked up by a name that joins a family prefix, "wsm" or "msm", to
			// an operation.
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.IDynamicOperationInvoker, StartAsyncWorkflowOperationInvoker>("wsmStartAsync");
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.IDynamicOperationInvoker, ContinueWorkflowOperationInvoker>("wsmContinue");
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.IDynamicOperationInvoker, ContinueAsyncWorkflowOperationInvoker>("wsmContinueAsync");
			// The "wsm" family gets the extended description provider, matching its four invokers:
			// start, start async, continue and continue async.
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.Description.IMethodDescriptionProvider, ExtendedWorkflowMethodDescriptionProvider>("wsm");
			// The "msm" family registers only start and start async invokers plus the plain
			// WorkflowMethodDescriptionProvider, so no continue operations are available under
			// "msm" names.
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.IDynamicOperationInvoker, StartWorkflowOperationInvoker>("msmStart");
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.IDynamicOperationInvoker, StartAsyncWorkflowOperationInvoker>("msmStartAsync");
			ObjectBuilder.RegisterType<archITekt.Core.ServiceModel.DynamicContract.Description.IMethodDescriptionProvider, WorkflowMethodDescriptionProvider>("msm");

			//
			//	Workflow Database Configuration
			//
			var settings = DataContextSettings.GetSettings();
			// Both data contexts use the connection string name "CONNECT_STRING". The names
			// "WORKFLOW_PERSISTENCE" and "WORKFLOW_TRACKING" are the same keys under which derived
			// components register their IDataContextFactory and IDataContextManager instances.
			settings.Contexts.Add(new DataContextElement("WORKFLOW_PERSISTENCE", "CONNECT_STRING"));
			settings.Contexts.Add(new DataContextElement("WORKFLOW_TRACKING", "CONNECT_STRING"));

			//	To get ObjectiveXml serialization support
			XmlSerializersConfiguration.AddAutoConverter<UserMessageType, BusinessPlatform.Common.DynamicValues.DynamicValue<UserMessageType>>((UserMessageType e) => new BusinessPlatform.Common.DynamicValues.ConstantValue<UserMessageType>(e));

			// Each resolution of BaseFunctionProvider under the name "WorkflowActivitiesManager"
			// returns the existing WorkflowActivitiesManager.I instance rather than building a new
			// one.
			ObjectBuilder.RegisterFactory<BaseFunctionProvider>(
				"WorkflowActivitiesManager",
				_ => WorkflowActivitiesManager.I,
				null);
		}

		/// <see cref="IApplicationComponent.TearDown()"/>
		public virtual void TearDown()
		{

		}

		#endregion
	}
}
