/*
 * Handles task messages that carry a user action request by resuming the targeted workflow
 * instance and blocking until the runtime reports back. Handle builds a trigger from the request
 * and gives the runtime success and failure callbacks. Both callbacks record their outcome in
 * locals and then signal a shared event. The calling thread waits on that event with a
 * priority-dependent timeout. It then closes the task through the close service as completed, as
 * failed with the exception message, or as failed with a timeout message.
 */
using System;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Runtime;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Handlers
{
    internal class UserActionHandler: ITaskMessageHandler
    {
        /// <summary>
        /// Both dependencies are required; a null for either throws ArgumentNullException before
        /// any field is assigned.
        /// </summary>
        public UserActionHandler(IWorkflowRuntime a_workflowRuntime, 
            ITaskCloseService a_taskCloseService)
        {
            if (a_workflowRuntime == null)
                throw new ArgumentNullException("a_workflowRuntime");

            if (a_taskCloseService == null)
                throw new ArgumentNullException("a_taskCloseService");

            m_taskCloseService = a_taskCloseService;
            m_workflowRuntime = a_workflowRuntime;
        }

        public void Handle(TaskMessage a_taskMessage)
        {
            var message = a_taskMessage.Object as WorkflowUserActionRequestMessage;

            // A payload that is not a user action request is ignored without closing the task at
            // all.
            if (message == null)
                return;

            // Starts unsignalled; whichever callback the runtime invokes sets it and releases the
            // wait below.
            var syncEvent = new ManualResetEvent(false);
            IStateRepresentation result = null;
                
            Action<IStateRepresentation> successHandler = sentResult =>
            {
                result = sentResult;
                syncEvent.Set();
            };

            Exception exception = null;
            Func<Exception, bool> exceptionHandler = sentResult =>
            {
                exception = sentResult;
                return syncEvent.Set();
            };

            var trigger = new UserActionTrigger(message.Ticket,
                message.ActionCode,
                a_taskMessage.UserId);
            m_workflowRuntime.ContinueWorkflow(a_taskMessage.WorkflowInstanceId,
                trigger,
                a_taskMessage.UserId,
                successHandler,
                exceptionHandler);

            // Immediate priority waits 1 minute, High waits 5 minutes, and any other priority
            // waits 10 minutes.
            var timeout = (a_taskMessage.Priority == Priority.Immediate) ? TimeSpan.FromMinutes(1) :
                          (a_taskMessage.Priority == Priority.High) ? TimeSpan.FromMinutes(5) :
                          TimeSpan.FromMinutes(10);

            if (syncEvent.WaitOne(timeout))
            {
                // When the event is signalled, a recorded exception means the failure callback
                // ran; otherwise the success callback ran.
                if (exception != null)
                    m_taskCloseService.CloseErrorTask(a_taskMessage, exception.Message);
                else
                    m_taskCloseService.CloseCompletedTask(a_taskMessage);
            }
            else
            {
                m_taskCloseService.CloseErrorTask(a_taskMessage, string.Format("User action timeout - workflow runtime did not respond in {0}.", timeout));
            }
        }

        private readonly ITaskCloseService m_taskCloseService;
        private readonly IWorkflowRuntime m_workflowRuntime;
    }
}
