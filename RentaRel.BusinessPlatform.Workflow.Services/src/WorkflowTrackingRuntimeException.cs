/*
 * Exception for tracking failures tied to one instance id. The two-argument constructor passes a
 * null inner exception. InstanceId is serialized under that key and restored with a Guid cast.
 */
using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public class WorkflowTrackingRuntimeException : WorkflowRuntimeServiceException
    {
        public WorkflowTrackingRuntimeException(Guid a_instanceId, string a_message) : this(a_instanceId, a_message, null) { }

        public WorkflowTrackingRuntimeException(Guid a_instanceId, string a_message, Exception a_innerException) : base(a_message, a_innerException)
        {
            InstanceId = a_instanceId;
        }

        /// <summary>
        /// Protected here, whereas most sibling exceptions expose a public serialization
        /// constructor; derived types call it to restore InstanceId.
        /// </summary>
        protected WorkflowTrackingRuntimeException(SerializationInfo a_info, StreamingContext a_context)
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
