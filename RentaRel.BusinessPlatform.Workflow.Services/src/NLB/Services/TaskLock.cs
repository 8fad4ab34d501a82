/*
 * Holds the lock state of a persisted task: its status, the owner name, and the time until which
 * the owner holds it.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class TaskLock
    {
        public int TaskId { get; set; }

        public TaskStatus Status { get; set; }

        public string OwnerId { get; set; }

        public DateTime? OwnedUntil { get; set; }
    }
}
