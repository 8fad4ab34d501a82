/*
 * Wraps a completed task message. The senders treat a reply of this type as the only successful
 * outcome, and its text form prints a missing task as " null ".
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal sealed class TaskDoneMessage : Message
    {
        public TaskMessage TaskMessage { get; set; }

        public override string ToString()
        {
            return base.ToString() + " (TaskMessage: {" + (TaskMessage?.ToString() ?? " null ") + "})";
        }
    }
}
