/*
 * Abstract base for user-action exceptions. Besides the instance id kept by
 * WorkflowUserActionServiceException, it records the action code, the user id, and the operation
 * and worker stamp read from the passed a_ticket. GetObjectData writes these four values under
 * fixed keys, and the serialization constructor reads them back under the same keys, so any rename
 * must be made in both places.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    [Serializable]
    public abstract class PerformeWorkflowUserActionException : WorkflowUserActionServiceException
    {
        #region ctors

        public PerformeWorkflowUserActionException(string a_message, Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId)
            : this(a_message, a_instanceId, a_ticket, a_actionCode, a_userId, null)
        { }

        public PerformeWorkflowUserActionException(string a_message, Guid a_instanceId, Ticket a_ticket, string a_actionCode, string a_userId, Exception a_innerException)
            : base(a_message, a_instanceId, a_innerException)
        {
            // a_ticket is dereferenced before ActionCode and UserId are assigned, so a null
            // a_ticket throws NullReferenceException here.
            this.CurrentOperation = a_ticket.Operation;
            this.CurrentWorkerStamp = a_ticket.WorkerStamp;

            this.ActionCode = a_actionCode;
            this.UserId = a_userId;
        }

        public PerformeWorkflowUserActionException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // These keys must match the ones written in GetObjectData, or deserialization cannot
            // find the values.
            this.CurrentOperation = a_info.GetString("CurrentOperation");
            this.CurrentWorkerStamp = a_info.GetString("CurrentWorkerStamp");
            this.ActionCode = a_info.GetString("ActionCode");
            this.UserId = a_info.GetString("UserId");
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            // Calling base first keeps InstanceId and the standard Exception data in the stream
            // alongside the four values added here.
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("CurrentOperation", this.CurrentOperation);
            a_info.AddValue("CurrentWorkerStamp", this.CurrentWorkerStamp);
            a_info.AddValue("ActionCode", this.ActionCode);
            a_info.AddValue("UserId", this.UserId);
        }

        #endregion

        /// <summary>
        /// Kod akcji
        /// </summary>
        public String ActionCode { get; private set; }

        /// <summary>
        /// Identyfikator użytkownika
        /// </summary>
        public String UserId { get; private set; }

        /// <summary>
        /// Aktualna operacja
        /// </summary>
        public String CurrentOperation { get; private set; }

        /// <summary>
        /// Aktualny podpis aktora, który jest odpowiedzialny za przetwarzanie zdarzeń.
        /// </summary>
        public String CurrentWorkerStamp { get; private set; }
    }
}
