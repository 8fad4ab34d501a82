/*
 * Base for user-action exceptions that holds the instance id; PerformeWorkflowUserActionException
 * extends it with action and user details. GetObjectData stores InstanceId under "InstanceId", and
 * the serialization constructor restores it with a Guid cast, so a stream missing that key fails
 * to deserialize.
 */
using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public class WorkflowUserActionServiceException : WorkflowRuntimeServiceException
    {
        /// <summary>
        /// Shorthand that passes a null inner exception.
        /// </summary>
        public WorkflowUserActionServiceException(string a_message, Guid a_instanceId) : this(a_message, a_instanceId, null) { }

        public WorkflowUserActionServiceException(string a_message, Guid a_instanceId, Exception a_innerException) : base(a_message, a_innerException)
        {
            InstanceId = a_instanceId;
        }

        public WorkflowUserActionServiceException(SerializationInfo a_info, StreamingContext a_context)
            : base (a_info, a_context)
        {
            InstanceId = (Guid)a_info.GetValue("InstanceId", typeof(Guid));
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("InstanceId", InstanceId);
        }

        /// <summary>
        /// Id workflow instance
        /// </summary>
        public Guid InstanceId { get; private set; }
    }
}
