using System;
using System.Runtime.Serialization;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    /// <summary>
    /// Wyjątek powstający gdy wywoływana ze strony użytkownika akcja nie została wykonana.
    /// Np. nie utworzono tranzakcji blokady procesu workflow i akcja nie mogła zostać wykonana atomowo.
    /// </summary>
    [Serializable]
    public class NotPerformedWorkflowUserActionException : PerformeWorkflowUserActionException
    {
        /// <summary>
        /// Thrown when the action could not be carried out at all, for example without a lock
        /// transaction to run it atomically.
        /// </summary>
        public NotPerformedWorkflowUserActionException(string a_message, Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId, Exception a_innerException)
            : base(a_message, a_instanceId, a_ticket, a_actionCode, a_userId, a_innerException) { }

        /// <summary>
        /// Deserialization constructor; all fields come from the base class.
        /// </summary>
        public NotPerformedWorkflowUserActionException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }
}
