using System;
using System.Linq;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message to resume a specific instance from a specific state
    /// </summary>
    [Serializable]
    public class UpdateResumeWorkflowInstanceAtMessage : ResumeWorkflowInstanceAtMessage
    {
    }
}
