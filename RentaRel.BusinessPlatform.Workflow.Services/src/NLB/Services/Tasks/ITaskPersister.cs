/*
 * Task persistence contract: SaveTask returns a success flag plus an int through an out parameter,
 * and GetTasks defaults its client address to null, so callers may omit it.
 */
using System;
using System.Collections.Generic;

using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
  public interface ITaskPersister
  {
    bool SaveTask(TaskMessage a_message, out int a_activeTask);
    void UpdateClient(TaskMessage a_message);
    bool TaskExists(Guid workflowInstanceId);
    void UpdateStatus(TaskMessage a_message);
    IEnumerable<TaskMessage> GetTasks(string a_clientAddress = null);
  }
}
