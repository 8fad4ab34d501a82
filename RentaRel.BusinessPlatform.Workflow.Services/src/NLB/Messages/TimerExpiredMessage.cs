using System;
using RentaRel.BusinessPlatform.Workflow.Runtime;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    /// <summary>
    /// The task sent to a worker when a timer of an instance expires: the ticket of the state the timer was set in,
    /// where the timer was learned of and when it expired.
    /// </summary>
    [Serializable]
    internal sealed class TimerExpiredMessage
    {
        public Ticket Ticket { get; set; }

        public TimeoutSource Source { get; set; }

        public DateTime Expired { get; set; }

        public override string ToString()
        {
            return $"{nameof(TimerExpiredMessage)} ({nameof(Ticket)}: {{{Ticket}}}, {nameof(Source)}: {Source}, {nameof(Expired)}: {Expired})";
        }
    }
}
