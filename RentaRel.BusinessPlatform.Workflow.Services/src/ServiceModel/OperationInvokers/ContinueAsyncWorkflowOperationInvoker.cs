/*
 * Handles a continue-workflow service operation as a fire-and-forget request. It reuses the shared
 * continue logic from ContinueWorkflowOperationInvokerBase, sets every call to
 * WorkflowInvokeType.AsyncRequest, and declares zero outputs with an empty output array, so the
 * caller gets no values back.
 */
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.ServiceModel.OperationInvokers
{
    public sealed class ContinueAsyncWorkflowOperationInvoker : ContinueWorkflowOperationInvokerBase
    {
        public ContinueAsyncWorkflowOperationInvoker(IWorkflowDefinitionInfoService workflowDefinitionInfoService, IWorkflowActivator workflowActivator, IWorkflowUserAction workflowUserAction)
            : base(workflowDefinitionInfoService, workflowActivator, workflowUserAction)
        {
        }

        /// <summary>
        /// The inputs are ignored here; the invoke type is the same for every call.
        /// </summary>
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
