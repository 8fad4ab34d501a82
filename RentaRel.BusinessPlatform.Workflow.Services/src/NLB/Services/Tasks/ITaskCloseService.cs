/*
 * Closes a task as completed, or as failed with either an Exception or a plain error message
 * string.
 */
using System;

using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
  public interface ITaskCloseService
  {
    void CloseCompletedTask(TaskMessage a_task);
    void CloseErrorTask(TaskMessage a_task, Exception a_exception);
    void CloseErrorTask(TaskMessage a_task, string a_errorMessage);
  }
}
