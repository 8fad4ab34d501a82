using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message that indicates a request to Restart an instance (ignore execution path)
    /// </summary>
    [Serializable]
    public class RestartWorkflowInstanceMessage : WorkflowInstanceOperationsMessageBase
    {
    }
}
