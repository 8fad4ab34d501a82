/*
 * Shared logic for operations that continue an existing workflow instance by sending it a user
 * action. MergeInputVariables maps the two positional inputs to the named values InstanceId and
 * ActionCode. Invoke reads those values back, fetches the instance's action ticket, and passes it
 * to IWorkflowUserAction.SendUserAction together with the action code and the inherited UserId. It
 * wraps the resulting state in a WorkflowOperationResult. Subclasses choose only the invoke type
 * and the outputs.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
    public abstract class ContinueWorkflowOperationInvokerBase : WorkflowOperationInvokerBase
    {
        private readonly IWorkflowUserAction _workflowUserAction;

        protected ContinueWorkflowOperationInvokerBase(IWorkflowDefinitionInfoService workflowDefinitionInfoService,
                                                       IWorkflowActivator workflowActivator,
                                                       IWorkflowUserAction workflowUserAction)
            : base(workflowDefinitionInfoService, workflowActivator)
        {
            _workflowUserAction = workflowUserAction;
        }

        /// <summary>
        /// Matches the two positions MergeInputVariables reads: the instance id first and the
        /// action code second.
        /// </summary>
        protected override int GetInputsLength()
        {
            return 2;
        }

        protected override WorkflowOperationResult Invoke(WorkflowInvokeType wortkflowInvokeType, IDictionary<string, object> mergedInputVariables)
        {
            // These are direct casts, so an InstanceId input that is not a Guid throws
            // InvalidCastException, and a null one throws NullReferenceException when unboxed.
            var instanceId = (System.Guid)mergedInputVariables["InstanceId"];
            var actionCode = (string)mergedInputVariables["ActionCode"];

            // The ticket is looked up before sending because SendUserAction takes it as an
            // argument for the same instance.
            Ticket ticket = _workflowUserAction.GetActionTicket(instanceId);

            var state = _workflowUserAction.SendUserAction(instanceId, wortkflowInvokeType, ticket, actionCode, UserId);

            return new WorkflowOperationResult(instanceId, state);
        }

        protected override IDictionary<string, object> MergeInputVariables(object[] inputs)
        {
            return new Dictionary<string, object>
            {
                {"InstanceId", inputs[0]},
                {"ActionCode", inputs[1]}
            };
        }
    }
}
