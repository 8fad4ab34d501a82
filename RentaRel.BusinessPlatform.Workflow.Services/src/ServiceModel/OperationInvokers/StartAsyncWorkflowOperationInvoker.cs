/*
 * Starts a workflow as a fire-and-forget request. It relies on WorkflowOperationInvokerBase for
 * everything else, fixes the invoke type to WorkflowInvokeType.AsyncRequest, and declares zero
 * outputs with an empty output array.
 */
using RentaRel.BusinessPlatform.Workflow.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
    public sealed class StartAsyncWorkflowOperationInvoker : WorkflowOperationInvokerBase
    {
        public StartAsyncWorkflowOperationInvoker(IWorkflowDefinitionInfoService workflowDefinitionInfoService, IWorkflowActivator workflowActivator)
            : base(workflowDefinitionInfoService, workflowActivator)
        {
        }

        protected override WorkflowInvokeType GetWorkflowInvokeType(object[] inputs)
        {
            return WorkflowInvokeType.AsyncRequest;
        }

        protected override int GetOutputsLength()
        {
            return 0;
        }

        protected override void GetOutputs(WorkflowOperationResult operationResult, out object[] outputs)
        {
            outputs = new object[0];
        }
    }
}
