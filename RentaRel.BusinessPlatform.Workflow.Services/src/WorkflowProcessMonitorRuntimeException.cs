/*
 * Exception with no extra data. Its four constructors mirror those of System.Exception and forward
 * to WorkflowRuntimeServiceException, so ToString uses that class's formatted output.
 */
using System;
using System.Runtime.Serialization;

using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public class WorkflowProcessMonitorRuntimeException : WorkflowRuntimeServiceException
    {
        public WorkflowProcessMonitorRuntimeException() :base()
        {
        }

        public WorkflowProcessMonitorRuntimeException(string a_message) :base(a_message)
        {
        }

        public WorkflowProcessMonitorRuntimeException(string a_message, Exception a_innerException) :base(a_message, a_innerException)
        {
        }

        public WorkflowProcessMonitorRuntimeException(SerializationInfo a_info, StreamingContext a_context)
            :base(a_info, a_context)
        {
        }
    }
}
