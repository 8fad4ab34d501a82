/*
 * Sealed exception that ties a failure of the instance-information service to one instance id. The
 * id is stored under "InstanceId" in GetObjectData and restored with a Guid cast. Because GetValue
 * throws when the key is absent, a stream without it cannot be deserialized.
 */
using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public sealed class WorkflowInstanceInformationServiceException : WorkflowRuntimeServiceException
    {
        public WorkflowInstanceInformationServiceException(string a_message, Guid a_instanceId, Exception a_innerException) : base(a_message, a_innerException)
        {
            InstanceId = a_instanceId;
        }

        public WorkflowInstanceInformationServiceException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            InstanceId = (Guid)a_info.GetValue("InstanceId", typeof(Guid));
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("InstanceId", InstanceId);
        }

        /// <summary>
        /// Id workflow instance, its information is not available from services.
        /// </summary>
        public Guid InstanceId { get; private set; }
    }
}
