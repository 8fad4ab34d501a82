using System;
using System.Runtime.Serialization;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    /// <summary>
    /// Wyjątek powstający gdy wywoływana akcja jest nieznana i nie może zostać jednoznacznie rozpoznana.
    /// </summary>
    [Serializable]
    public class UnknownWorkflowUserActionException : PerformeWorkflowUserActionException
    {
        /// <summary>
        /// Thrown when the requested action cannot be identified unambiguously.
        /// </summary>
        public UnknownWorkflowUserActionException(string a_message, Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId, Exception a_innerException)
            : base(a_message, a_instanceId, a_ticket, a_actionCode, a_userId, a_innerException) { }

        /// <summary>
        /// Deserialization constructor; state is restored by the base class.
        /// </summary>
        public UnknownWorkflowUserActionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
