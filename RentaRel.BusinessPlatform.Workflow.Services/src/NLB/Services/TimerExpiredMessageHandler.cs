/*
 * Resumes a workflow when one of its timers has expired. The payload must be a
 * TimerExpiredMessage, or the message is ignored. Its ticket, source and expiry time, together
 * with the task's user, form a TimeoutTrigger that is fired into the workflow instance. The
 * registered timeout for that ticket is unregistered in both the success and the error callback.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Runtime;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Exceptions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class TimerExpiredMessageHandler : ITaskMessageHandler
    {
        private readonly IWorkflowRuntime m_workflowRuntime;
        private readonly IActivityTimeoutService m_timeoutService;

        public TimerExpiredMessageHandler(IWorkflowRuntime a_workflowRuntime, IActivityTimeoutService a_timeoutService)
        {
            m_workflowRuntime = a_workflowRuntime;
            m_timeoutService = a_timeoutService;
        }

        public void Handle(TaskMessage a_taskMessage)
        {
            var timersExpired = a_taskMessage.Object as TimerExpiredMessage;

            if (timersExpired == null)
                return;

            var trigger = new TimeoutTrigger(timersExpired.Ticket, timersExpired.Source, timersExpired.Expired, a_taskMessage.UserId);

            m_workflowRuntime.ContinueWorkflow(
                a_taskMessage.WorkflowInstanceId,
                trigger,
                a_taskMessage.UserId,
                s =>
                {
                    m_timeoutService.UnregisterTimeout(a_taskMessage.WorkflowInstanceId, timersExpired.Ticket);
                },
                e =>
                {
                    m_timeoutService.UnregisterTimeout(a_taskMessage.WorkflowInstanceId, timersExpired.Ticket);
                    var ex = e as InvalidTriggerException;

                    // Returns true only when the error is an InvalidTriggerException naming this
                    // same trigger, compared by the trigger's string form. Any other error returns
                    // false to ContinueWorkflow.
                    return ex != null && ex.Trigger == trigger.ToString();
                });
        }
    }
}
