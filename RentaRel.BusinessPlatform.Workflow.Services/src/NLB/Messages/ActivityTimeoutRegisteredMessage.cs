/*
 * Carries an activity timeout registration: a workflow instance id, a timeout moment, an optional
 * user id and a ticket, plus a one-line text form.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal sealed class ActivityTimeoutRegisteredMessage : Message
    {
        public Guid InstanceId { get; set; }

        public DateTime Timeout { get; set; }

        /// <summary>
        /// Id użytkownika
        /// </summary>
        public string UserId { get; set; }

        public Ticket Ticket { get; set; }

        public override string ToString()
        {
            // Tripled braces print literal braces around the ticket. The user id part comes after
            // the closing parenthesis and only when UserId is neither null nor empty.
            return string.Format("{0} ({1}: {2}, {3}: {4}, {5}: {{{6}}}){7}", 
                base.ToString(), 
                nameof(InstanceId), InstanceId, 
                nameof(Timeout), Timeout, 
                nameof(Ticket), Ticket, 
                string.IsNullOrEmpty(UserId) ? string.Empty : ", UserId: " + UserId);
        }
    }
}
