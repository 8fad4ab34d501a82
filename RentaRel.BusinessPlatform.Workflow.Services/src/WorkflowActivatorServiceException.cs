using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public sealed class WorkflowActivatorServiceException : WorkflowRuntimeServiceException
    {
        /// <summary>
        /// Records which instance, definition and user were involved when starting the workflow
        /// failed.
        /// </summary>
        public WorkflowActivatorServiceException(string a_message, Guid a_instanceId, Guid a_workflowDefinitionId, string a_userId, Exception a_innerException)
            : base(a_message, a_innerException)
        {
            InstanceId = a_instanceId;
            DefinitionId = a_workflowDefinitionId;
            UserId = a_userId;
        }

        public WorkflowActivatorServiceException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            // The key names must match GetObjectData; UserId may be null, since it is stored as a
            // string.
            InstanceId = (Guid)a_info.GetValue("InstanceId", typeof(Guid));
            DefinitionId = (Guid)a_info.GetValue("DefinitionId", typeof(Guid));
            UserId = a_info.GetString("UserId");
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("InstanceId", InstanceId);
            a_info.AddValue("DefinitionId", DefinitionId);
            a_info.AddValue("UserId", UserId);
        }

        /// <summary>
        /// Gets the id of the workflow instance it was trying to start.
        /// </summary>
        public Guid InstanceId { get; private set; }

        /// <summary>
        /// Gets an id of the workflow this instance was based on.
        /// </summary>
        public Guid DefinitionId { get; private set; }

        /// <summary>
        /// Gets an id of the workflow user which tried to start the workflow.
        /// </summary>
        public string UserId { get; private set; }
    }
}
