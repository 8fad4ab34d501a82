using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message that instructs the service to Remove all instance data
    /// </summary>
    [Serializable]
    public class DestroyWorkflowInstanceMessage : WorkflowInstanceOperationsMessageBase
    {
    }
}
