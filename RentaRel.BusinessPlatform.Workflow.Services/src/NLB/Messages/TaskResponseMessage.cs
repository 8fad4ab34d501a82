/*
 * Carries an array of task messages. HasTask is true when the array holds at least one element,
 * and the text form reports the element count.
 */
using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal sealed class TaskResponseMessage : Message
    {
        public TaskMessage[] TaskMessages { get; set; }

        public bool HasTask => TaskMessages.Length > 0;

        public override string ToString()
        {
            return $"{base.ToString()} ({nameof(TaskMessage)}s: {TaskMessages.Length})";
        }
    }
}
