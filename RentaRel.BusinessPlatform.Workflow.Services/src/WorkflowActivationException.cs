/*
 * Sealed exception that carries the id of the workflow instance being activated. GetObjectData
 * writes the id under "InstanceId", and the serialization constructor reads it back with a Guid
 * cast. The message and inner exception pass to WorkflowRuntimeServiceException, whose sealed
 * ToString gives the formatted text.
 */
using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public sealed class WorkflowActivationException : WorkflowRuntimeServiceException
    {
        /// <summary>
        /// Takes the instance id first, unlike the user-action exceptions, which put the message
        /// first.
        /// </summary>
        public WorkflowActivationException(Guid a_instanceId, string a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
            InstanceId = a_instanceId;
        }

        public WorkflowActivationException(SerializationInfo a_info, StreamingContext a_context)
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
        /// Gets the id of the workflow instance.
        /// </summary>
        public Guid InstanceId
        {
            get;
            private set;
        }
    }
}
