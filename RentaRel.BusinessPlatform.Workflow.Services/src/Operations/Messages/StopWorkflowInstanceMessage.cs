using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message that instructs the service to Stop an instance during the on_finish event with a private state on complete/abort
    /// </summary>
    [Serializable]
    public class StopWorkflowInstanceMessage : WorkflowInstanceOperationsMessageBase
    {
    }
}
