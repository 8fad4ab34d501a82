using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message that instructs the service to abort the execution of a specific instance
    /// </summary>
    [Serializable]
    public class AbortWorkflowInstanceMessage : WorkflowInstanceOperationsMessageBase
    {
    }
}
