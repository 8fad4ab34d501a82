/*
 * Starts a workflow as a synchronous request. It relies on WorkflowOperationInvokerBase for
 * inputs, outputs and activation and fixes only the invoke type to WorkflowInvokeType.Request.
 */
using RentaRel.BusinessPlatform.Workflow.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
    public sealed class StartWorkflowOperationInvoker : WorkflowOperationInvokerBase
    {
        public StartWorkflowOperationInvoker(IWorkflowDefinitionInfoService workflowDefinitionInfoService, IWorkflowActivator workflowActivator)
            : base(workflowDefinitionInfoService, workflowActivator)
        {
        }

        protected override WorkflowInvokeType GetWorkflowInvokeType(object[] inputs)
        {
            return WorkflowInvokeType.Request;
        }
    }
}
