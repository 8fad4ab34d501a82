/*
 * Reports the outcome of a task by sending a message through the message sender's asynchronous
 * send. Completion sends a TaskDoneMessage. Either error overload sends an InvalidTaskMessage
 * carrying the error text, and also logs it with the task id and workflow instance id.
 */
using System;

using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class TaskMessageReportService : ITaskMessageReportService
    {
        private readonly IMessageSender _messageSender;
        public TaskMessageReportService(IMessageSender messageSender)
        {
            _messageSender = messageSender;
        }

        public void ReportTaskCompleted(TaskMessage a_message)
            => ReportTaskCore(new TaskDoneMessage { TaskMessage = a_message });

        public void ReportTaskError(TaskMessage a_message, string a_errorMessage)
        {
            ReportTaskCore(new InvalidTaskMessage { TaskMessage = a_message, ErrorMessage = a_errorMessage });

            // No exception exists in this overload, so null is logged in its place.
            Logger.LogError(WorkflowServices.TaskMessageReportServiceReportTaskErrorBladPodczasWykonywaniaZadania0DlaProcesu12, null, a_message.Id, a_message.WorkflowInstanceId, a_errorMessage);
        }

        /// <summary>
        /// The error text sent is the exception's Message. The exception object itself is passed
        /// only to the log.
        /// </summary>
        public void ReportTaskError(TaskMessage a_message, Exception a_exception)
        {
            ReportTaskCore(new InvalidTaskMessage { TaskMessage = a_message, ErrorMessage = a_exception.Message });
            
            Logger.LogError(WorkflowServices.TaskMessageReportServiceReportTaskErrorBladPodczasWykonywaniaZadania0DlaProcesu12, a_exception, a_message.Id, a_message.WorkflowInstanceId, a_exception.Message);
        }
        
        private void ReportTaskCore(Message a_message)
        {
            _messageSender.SendMessageAsync(a_message);
        }
    }
}
