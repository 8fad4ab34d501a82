using System;
using System.Linq;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Message to resume a specific instance from a specific state
    /// </summary>
    [Serializable]
    public class ResumeWorkflowInstanceAtMessage : WorkflowInstanceOperationsMessageBase
    {
        /// <summary>
        /// Name of the state the instance resumes from; the derived update message reuses this
        /// shape.
        /// </summary>
        public string TargetState { get; set; }
        /// <summary>
        /// Null leaves the next timer unset.
        /// </summary>
        public DateTime? NextTimer { get; set; }
        public VersionId FormId { get; set; }
    }
}
