/*
 * An exception that carries a handler instance Guid and an instance Guid besides its message and
 * inner exception. GetObjectData writes both Guids under fixed keys, and the serialization
 * constructor reads them back by the same keys, so the two must stay in step.
 */
using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Exceptions
{
    using System.Runtime.Serialization;

    [Serializable]
    public sealed class WorkflowExceptionHandledException : WorkflowRuntimeServiceException
    {
        public Guid HandlerInstanceId { get; private set; }        
        public Guid InstanceId { get; private set; }

        public WorkflowExceptionHandledException(string message, Guid a_handlerInstanceId, Guid a_instanceId, Exception a_exception) : base(message, a_exception)
        {
            HandlerInstanceId = a_handlerInstanceId;
            InstanceId = a_instanceId;            
        }

        public WorkflowExceptionHandledException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // GetValue throws when a key is absent, so data written without these entries cannot
            // be read back.
            HandlerInstanceId = (Guid)a_info.GetValue("HandlerInstanceId", typeof(Guid));
            InstanceId = (Guid)a_info.GetValue("InstanceId", typeof(Guid));
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);

            a_info.AddValue("HandlerInstanceId", HandlerInstanceId);
            a_info.AddValue("InstanceId", InstanceId);
        }
    }
}
