/*
 * Extends IWorkflowInvoker so a workflow can be started from activation data or continued by
 * instance id, with the workflow loaded from a snapshot through ObjectBuilder. Each call runs
 * inside a logging context and translates failures. On a WorkflowOperationException,
 * StartExceptionHandlingWorkflow checks whether the parent definition names a handler workflow. If
 * it does, the helper tags the parent state with a new handler id, maps exception details and
 * parent variables into the handler's inputs, activates the handler, then records an
 * ExceptionHandled event and lock status on the parent. A returned handler id becomes
 * WorkflowExceptionHandledException; otherwise the original exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities;
using RentaRel.BusinessPlatform.Workflow.Formula;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Formula;
using RentaRel.Framework.Log;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.WorkflowStateMachine.Exceptions;
using RentaRel.WorkflowStateMachine.Runtime;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Collections;
using RentaRel.BusinessPlatform.Workflow.Mappings;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Operations;

namespace RentaRel.WorkflowStateMachine
{
    public static class WorkflowInvokerExtensions
    {
        /// <summary>
        /// Gets or creates the snapshot for VersionId and starts instance InstanceId of its
        /// workflow with the activation data.
        /// </summary>
        public static IStateRepresentation Start(this IWorkflowInvoker a_invoker, WorkflowActivationParameters a_workflowData)
        {
            // The catch blocks sit inside the using, so errors logged while starting a handler
            // fall within the same logging context.
            using (WorkflowLoggingContext.CreateOrAttach(a_workflowData))
            {
                IWorkflowSnapshotService service = ObjectBuilder.GetInstance<IWorkflowSnapshotService>();
                WorkflowSnapshot workflowSnapshot = service.GetOrCreate(a_workflowData.VersionId);
                IWorkflow workflow = workflowSnapshot.Workflow;

                try
                {
                    return a_invoker.Start(workflow, a_workflowData.InstanceId, a_workflowData.GetData());
                }
                catch (WorkflowOperationException workflowException)
                {
                    // Any failure inside the helper before activation also yields null here, so
                    // the original exception propagates unchanged via the bare throw.
                    Guid? handlerInstanceId = StartExceptionHandlingWorkflow(workflow, a_workflowData.InstanceId, workflowSnapshot, workflowException);
                    if (handlerInstanceId.HasValue)
                        throw new WorkflowExceptionHandledException(String.Format(WorkflowServices.WProcesie0WystapilBladZostalUchomionyProcesObslugiBledu, a_workflowData.InstanceId), handlerInstanceId.Value, a_workflowData.InstanceId, workflowException);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Resumes an existing instance with a trigger, using the snapshot that instance is bound
        /// to rather than a caller-supplied workflow.
        /// </summary>
        public static IStateRepresentation Continue(this IWorkflowInvoker a_invoker, Guid a_instanceId, ITrigger a_trigger)
        {
            // An empty Guid or a null trigger throws ArgumentException whose message is the
            // parameter name.
            if (a_instanceId == Guid.Empty)
                throw new ArgumentException("a_instanceId");

            if (a_trigger == null)
                throw new ArgumentException("a_trigger");

            using (WorkflowLoggingContext.CreateOrAttach(a_instanceId))
            {
                IWorkflowInstanceInformation service = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>();
                WorkflowSnapshot workflowSnashot = service.GetWorkflowSnapshot(a_instanceId);
                // A missing snapshot throws outside the try, so neither handler start nor abort
                // runs for it.
                if (workflowSnashot == null)
                    throw new ArgumentException(String.Format(WorkflowServices.WystapilBladPodczasProbyWzbudzeniaProcesuNieOdnalezionoInstancjiOIdO, a_instanceId));

                try
                {
                    return a_invoker.Continue(workflowSnashot.Workflow, a_instanceId, a_trigger);
                }
                catch(WorkflowOperationException workflowException)
                {
                    Guid? handlerInstanceId = StartExceptionHandlingWorkflow(workflowSnashot.Workflow, a_instanceId, workflowSnashot, workflowException);
                    if (handlerInstanceId.HasValue)
                        throw new WorkflowExceptionHandledException(String.Format(WorkflowServices.WProcesie0WystapilBladZostalUchomionyProcesObslugiBledu, a_instanceId), handlerInstanceId.Value, a_instanceId, workflowException);
                    else
                        throw;
                }
                catch (InvalidStateException ise)
                {
                    // The instance's current state is absent from the snapshot's definition, so
                    // the instance is aborted. An abort failure is only logged, so the validation
                    // exception below still reaches the caller.
                    try {
                        ObjectBuilder.GetInstance<IWorkflowInstanceOperationsService>().AbortWorkflowInstances(new[] { a_instanceId });
                    } catch(Exception ex) {
                        Logger.LogError(String.Format(WorkflowServices.NieUdaloSieAutomatycznePrzerwanieProcesuOIdInstancji0WynikajaceZNieistniejacegoStanuWDefinicjiZeSnapShotaOId1, a_instanceId, workflowSnashot.Id), ex);
                    }

                    throw new WorkflowValidationException(String.Format(WorkflowServices.WystapilBladPodczasProbyWzbudzeniaProcesuOIdInstancji0SnapshotNieZawieraBiezacegoStanuWDefinicjiProcesu,
                                                                        a_instanceId, workflowSnashot.Id), ise);
                }
                catch (WorkflowValidationException ve)
                {
                    // Same abort-then-throw pattern for an invalid definition. ve.Message goes
                    // into the formatted text, and the new exception wraps ve's inner exception
                    // when present, otherwise ve itself.
                    try {
                        ObjectBuilder.GetInstance<IWorkflowInstanceOperationsService>().AbortWorkflowInstances(new[] { a_instanceId });
                    } catch(Exception ex) {
                        Logger.LogError(String.Format(WorkflowServices.NieUdaloSieAutomatycznePrzerwanieProcesuOIdInstancji0WynikajaceZNiepoprawnejDefinicjeProcesuWSnapshocieOId1, a_instanceId, workflowSnashot.Id), ex);
                    }
                    
                    throw new WorkflowValidationException(String.Format(WorkflowServices.WystapilBladPodczasProbyWzbudzeniaProcesuOIdInstancji0SnapshotZawieraNiepoprawnaDefinicjeProcesu,
                                                                        a_instanceId, workflowSnashot.Id, ve.Message), ve.InnerException ?? ve);
                }
            }
        }

        /// <summary>
        /// Returns the id of the started handler instance, or null when no handler is configured or
        /// its version id is empty. Errors while starting are logged and swallowed; null is returned
        /// when the handler was not activated.
        /// </summary>
        private static Guid? StartExceptionHandlingWorkflow(IWorkflow a_parent, Guid a_parentInstanceId, WorkflowSnapshot a_parentSnapshot, WorkflowOperationException a_exception)
        {
            // A definition that is not an ExtendedWorkflowDefinition, or that has no
            // HandleExceptionWorkflow, means no handler; the null-conditional covers both cases.
            ExtendedWorkflowDefinition parentDefinition = a_parentSnapshot.Definition as ExtendedWorkflowDefinition;
            if (parentDefinition?.HandleExceptionWorkflow == null)
                return null;

            // Declared outside the try so the catch can log whichever of these values were set
            // before a failure.
            VersionId handlingWorkflowVersionId = null;

            Guid? handlerInstanceId = null;
            var activated = false;

            try
            {
                // An unresolved or empty version id disables handling without raising an error.
                handlingWorkflowVersionId = parentDefinition.HandleExceptionWorkflow.GetWorkflowValueWithEmtpyConfiguration<VersionId>();
                if (handlingWorkflowVersionId == null || handlingWorkflowVersionId.Id == Guid.Empty)
                    return null;

                // The id is generated before activation so it can be written into the parent's
                // tracking info and also used as the handler's instance id.
                handlerInstanceId = Guid.NewGuid();


                IWorkflowInstanceInformation instanceInf = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>();
                // Reads the parent's current state, then stores the handler id in its
                // TrackingData.Info under Sm_handlerInstanceId; UpdateParentProces later saves
                // this same state object.
                IStateRepresentation parentState = instanceInf.GetWorkflowState(a_parentInstanceId);
                //Oznaczenie instancji źródlowego procesu identyfikatorem utworzonej instancji procesu obsługi błędu
                parentState.TrackingData.Info[Sm_handlerInstanceId] = handlerInstanceId.Value;


                IDictionary<string, object> parameters = null;
                // Uses the inner exception when present, so the handler sees the underlying
                // error's message and type rather than the wrapper's.
                Exception ex = a_exception.InnerException ?? a_exception;
                parameters = MapExceptionHandlingWorkflowInputVariables(a_parentInstanceId, parentDefinition, parentState, ex);

                var userInfo = ObjectBuilder.GetInstance<IUserInfo>();
                // The handler runs under the current user's ID, with default invoke type and
                // normal priority, and is linked to the parent through parentInstanceId.
                var activationParameters = new WorkflowActivationParameters(handlerInstanceId.Value,
                                                                        handlingWorkflowVersionId.Id,
                                                                        userInfo.ID.ToString(),
                                                                        WorkflowInvokeType.Default,
                                                                        Priority.Normal,
                                                                        parameters,
                                                                        parentInstanceId: a_parentInstanceId);

                var activator = ObjectBuilder.GetInstance<IWorkflowActivator>();
                activator.Activate(activationParameters);
                // activated is set only after Activate returns. A later failure in
                // UpdateParentProces is logged, but the handler id is still returned because the
                // handler was already activated.
                activated = true;

                UpdateParentProces(a_parent, a_parentInstanceId, parentState);
            }
            catch (Exception e)
            {
                // Logs parent instance, snapshot, handler version and handler instance ids; the
                // last two may be null depending on how far the try got.
                Logger.LogError(WorkflowServices.NieUdaloSieUruchomicProcesuObslugiBleduDlaInstacji0IdSnapshotu1ProcesObslugiBledu2OIdInstancji3, e, a_parentInstanceId, a_parentSnapshot.Id, handlingWorkflowVersionId?.Id, handlerInstanceId);
                if (!activated)
                    return null;
            }

            return handlerInstanceId;
        }

        /// <summary>
        /// Builds the handler's input variables. It starts from the defaults in the handler's
        /// signature, runs each configured mapping collection with the parent's variables plus
        /// three exception variables as the source, and returns the result keyed by variable name.
        /// </summary>
        private static IDictionary<string, object> MapExceptionHandlingWorkflowInputVariables(Guid a_parentInstanceId, ExtendedWorkflowDefinition a_parentDefinition, IStateRepresentation parentState, Exception ex)
        {
            var dataAccess = ObjectBuilder.GetInstance<IDataAccess>();
            dataAccess.Refresh();

            // With no mappings the handler gets an empty dictionary, not its signature defaults;
            // the Refresh above still runs in that case.
            if (a_parentDefinition.HandleExceptionWorkflowInputMappings.HasMappings() == false)
                return new Dictionary<string, object>();

            var formulaContext = WorkflowFormulaExtensions.CreateEmptyWorkflowFormulaConfiguration();
            var instanceInformation = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>();

            var mappingsFactories = ObjectBuilder.GetAllInstances<IMappingsDataAccessFactory>().ToArray();

            // The handler version is evaluated again through GetValue with an empty formula
            // context, to fetch the handler's signature from the version server.
            var versionId = a_parentDefinition.HandleExceptionWorkflow.GetValue(new FormulaValueContext(formulaContext));

            var versionServer = ObjectBuilder.GetInstance<IVersionServerService>();
            IWorkflowSignature signature = versionServer.GetValidContent<IWorkflowSignature>(versionId);

            // These signature defaults are the mapping target: executors write into them through
            // handlerDataAccess, and they are what this method returns.
            IDictionary<AccessNameKey, object> handlerDefaultVariables = signature.Variables.ToRuntimeValuesVariablesAccessNameKeyDictionary();

            var handlerDataAccess = new WorkflowExternalMappingsDataAccess(signature.Name, handlerDefaultVariables, mappingsFactories) { AutoCommit = false };

            // The three exception variables are added first. A parent variable with the same key
            // makes Add throw, which aborts handler start through the caller's catch.
            var parentVariables = new Dictionary<AccessNameKey, object>
                {
                    { AccessNameKey.Create(Access.Variable, "ExceptionMessage"), ex.Message },
                    { AccessNameKey.Create(Access.Variable, "ExceptionType"), ex.GetType().AssemblyQualifiedName },
                    { AccessNameKey.Create(Access.Variable, "ExceptionToString"), ex.ToString() }
                };

            //Wczytywanie zmiennych z hosta procesu
            foreach (var parentVariable in parentState.GetVariables().CurrentScopeVariables)
            {
                parentVariables.Add(parentVariable.Key, parentVariable.Value);
            }

            var parentDataAccess = new WorkflowExternalMappingsDataAccess(signature.Name, parentVariables, mappingsFactories) { AutoCommit = false };

            // Mappings find their source by ElementDataSource, and only the parent data access is
            // registered.
            var dataAccesses = new Dictionary<string, MappingsMechanismBLL.DataAccess.AbstractDataAccess>
            {
                {  parentDataAccess.ElementDataSource, parentDataAccess }
            };

            foreach (var mappingsCollection in a_parentDefinition.HandleExceptionWorkflowInputMappings)
            {
                var executor = new MappingsMechanismBLL.Executor.MappingsExecutor(mappingsCollection);
                executor.Execute(handlerDataAccess, dataAccesses, formulaContext);
            }
            
            // Keys are reduced to Name, so two keys with the same Name but different access would
            // make ToDictionary throw.
            return handlerDefaultVariables.ToDictionary(e => e.Key.Name, e => e.Value).Clone();
        }

        /// <summary>
        /// Marks the parent as handled. It saves an ExceptionHandled event for the given state,
        /// then sets the handled status through the lock service. Both services are obtained per
        /// workflow and instance from the runtime configuration.
        /// </summary>
        private static void UpdateParentProces(IWorkflow a_workflow, Guid a_instanceId, IStateRepresentation a_state)
        {
            IWorkflowServicesConfiguration configuration = ObjectBuilder.GetInstance<IWorkflowServicesRuntimeConfiguration>();

            var tracking = configuration.TrackingService(a_workflow, a_instanceId);
            //save event
            tracking.SaveWorkflowEvent(a_state, ExecutionStatus.ExceptionHandled);

            var lockService = configuration.LockService(a_workflow, a_instanceId);
            lockService.SetExceptionHandledStatus();
        }

        /// <summary>
        /// Key in the parent state's TrackingData.Info that holds the handler instance id set by
        /// StartExceptionHandlingWorkflow.
        /// </summary>
        public static readonly string Sm_handlerInstanceId = "HandlerInstanceId";
    }
}
