using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message that indicates a request to Resume an instance (by moving to the resume('{staName}') state)
    /// </summary>
    [Serializable]
    public class ResumeWorkflowInstanceMessage : WorkflowInstanceOperationsMessageBase
    {
    }
}
