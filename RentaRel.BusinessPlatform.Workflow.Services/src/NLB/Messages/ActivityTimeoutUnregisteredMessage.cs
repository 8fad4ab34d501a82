using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    /// <summary>
    /// Withdraws the timer registered for an instance at the state of the ticket.
    /// </summary>
    [Serializable]
    internal sealed class ActivityTimeoutUnregisteredMessage : Message
    {
        public Guid InstanceId { get; set; }

        public Ticket Ticket { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1}: {2}, {3}: {{{4}}})", base.ToString(), nameof(InstanceId), InstanceId, nameof(Ticket), Ticket);
        }
    }
}
