/*
 * Task collection contract: reports free slots as an int, enqueues a batch of tasks and removes
 * one task.
 */
using System.Collections.Generic;

using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
  public interface ITaskCollectionService
  {
    int GetAvailableSlots();

    void EnqueueTasks(IEnumerable<TaskMessage> a_tasks);

    void RemoveTask(TaskMessage a_tasks);
  }
}
