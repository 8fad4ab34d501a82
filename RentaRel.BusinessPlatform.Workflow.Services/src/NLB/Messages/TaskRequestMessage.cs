using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    /// <summary>
    /// A worker's request for tasks; AvailableSlots is how many tasks it can take now.
    /// </summary>
    [Serializable]
    internal sealed class TaskRequestMessage : Message
    {
        public int AvailableSlots { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()} ({nameof(AvailableSlots)}: {AvailableSlots})";
        }
    }
}
