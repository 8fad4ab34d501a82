using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    /// <summary>
    /// Starting an asynchronous sub-workflow failed.
    /// </summary>
    [Serializable]
    public sealed class SubWorkflowCreatorException : WorkflowRuntimeServiceException
    {
        public SubWorkflowCreatorException(string a_message, Exception a_innerException) : base(a_message, a_innerException) { }

        public SubWorkflowCreatorException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }

    /// <summary>
    /// A snapshot of a workflow definition could not be given.
    /// </summary>
    [Serializable]
    public sealed class WorkflowSnapshotServiceException : WorkflowRuntimeServiceException
    {
        public WorkflowSnapshotServiceException(string a_message) : base(a_message) { }

        public WorkflowSnapshotServiceException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }
}
