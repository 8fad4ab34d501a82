using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message that indicates a request to Resume an instance to the latest version available
    /// </summary>
    [Serializable]
    public class UpdateResumeWorkflowInstanceMessage : ResumeWorkflowInstanceMessage
    {
    }
}
