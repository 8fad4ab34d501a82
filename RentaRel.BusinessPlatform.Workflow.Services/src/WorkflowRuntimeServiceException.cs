/*
 * Abstract root of the workflow runtime service exceptions. Its constructors only forward to
 * Exception. ToString is sealed and returns the Format() extension's output, so derived types
 * cannot change the text.
 */
using System;
using System.Runtime.Serialization;
using RentaRel.Framework.Exceptions.Formatter;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services
{

    [Serializable]
    public abstract class WorkflowRuntimeServiceException : Exception
    {
        protected WorkflowRuntimeServiceException() : base() { }

        protected WorkflowRuntimeServiceException(string a_message) : base(a_message) { }

        protected WorkflowRuntimeServiceException(string a_message, Exception a_innerException) : base(a_message, a_innerException) { }

        protected WorkflowRuntimeServiceException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }


        public sealed override String ToString()
        {
            return this.Format();
        }
    }
}
