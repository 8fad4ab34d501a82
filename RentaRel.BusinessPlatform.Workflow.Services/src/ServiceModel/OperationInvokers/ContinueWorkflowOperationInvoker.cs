/*
 * Handles a continue-workflow operation as a synchronous request. Input mapping, ticket lookup and
 * sending the user action all come from ContinueWorkflowOperationInvokerBase; this class only
 * fixes the invoke type to WorkflowInvokeType.Request, whatever the inputs.
 */
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
    public sealed class ContinueWorkflowOperationInvoker : ContinueWorkflowOperationInvokerBase
    {
        public ContinueWorkflowOperationInvoker(IWorkflowDefinitionInfoService workflowDefinitionInfoService, IWorkflowActivator workflowActivator, IWorkflowUserAction workflowUserAction)
            : base(workflowDefinitionInfoService, workflowActivator, workflowUserAction)
        {
        }

        protected override WorkflowInvokeType GetWorkflowInvokeType(object[] inputs)
        {
            return WorkflowInvokeType.Request;
        }
    }
}
