/*
 * Defines a serializable user-action exception that adds no data of its own. Both constructors
 * forward to PerformeWorkflowUserActionException, which captures and serializes the action code,
 * user id, current operation and worker stamp.
 */
using System;
using System.Runtime.Serialization;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    /// <summary>
    /// Wyjątek powstający podczas obsługi interakcji użytkownika i workflow.
    /// </summary>
    [Serializable]
    public class HandlingWorkflowUserActionException : PerformeWorkflowUserActionException
    {
        public HandlingWorkflowUserActionException(string a_message, Guid a_workflowInstanceId, Ticket a_ticket, string a_actionCode, string a_userId, Exception a_innerException)
            : base(a_message, a_workflowInstanceId, a_ticket, a_actionCode, a_userId, a_innerException) { }

        public HandlingWorkflowUserActionException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { }
    }
}
