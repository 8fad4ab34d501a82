/*
 * Internal contract that enqueues a batch of TaskMessage objects in a single call.
 */
using System.Collections.Generic;

using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
  internal interface ITaskMessageQueueService
  {
    void EnqueueTasks(IEnumerable<TaskMessage> a_tasks);
  }
}
