/*
 * Carries a task message together with an error text. TaskMessageSender and TaskMessageService
 * turn a reply of this type into InvalidTaskMessageException.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal sealed class InvalidTaskMessage : Message
    {
        public TaskMessage TaskMessage { get; set; }
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            // A missing task message prints as " null ".
            return base.ToString() + " (ErrorMessage: " + ErrorMessage + ", TaskMessage: {" + (TaskMessage?.ToString() ?? " null ") + "})";
        }
    }
}
