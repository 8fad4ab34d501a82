/*
 * Task manager contract with save, cancel and close operations, each taking one TaskMessage.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
  public interface ITaskManager
  {
    void SaveTask(TaskMessage a_task);

    void CancelTask(TaskMessage a_task);

    void CloseTask(TaskMessage a_task);
  }
}
