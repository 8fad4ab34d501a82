/*
 * Reports a task as completed, or as failed with either an error message string or an Exception.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices
{
  public interface ITaskMessageReportService
  {
    void ReportTaskCompleted(TaskMessage a_message);
    void ReportTaskError(TaskMessage a_message, string a_errorMessage);
    void ReportTaskError(TaskMessage a_message, Exception a_exception);
  }
}
