/*
 * Defines a serializable user-action exception with no data of its own. Both constructors forward
 * to PerformeWorkflowUserActionException, which captures and serializes the action code, user id,
 * current operation and worker stamp.
 */
using System;
using System.Runtime.Serialization;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    /// <summary>
    /// Wyjątek powstający gdy wywoływana akcja przekracza czas dozwolony na jej wykonanie.
    /// </summary>
    [Serializable]
    public class TimeoutWorkflowUserActionException : PerformeWorkflowUserActionException
    {
        public TimeoutWorkflowUserActionException(string a_message, Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId, Exception a_innerException)
            : base(a_message, a_instanceId, a_ticket, a_actionCode, a_userId, a_innerException) { }

        public TimeoutWorkflowUserActionException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }
}
