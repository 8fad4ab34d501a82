/*
 * Keeps the shared WorkflowContext.CurrentProcess in step with a state machine run. Once Subscribe
 * has been called, BeforeOperation and StateChanged write this subscriber's instance id and the
 * event's current state into it. AfterOperation and OperationException reset it to Guid.Empty and
 * null. Nothing is updated until Subscribe runs.
 */
using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    internal class WorkflowContextSubscriber : IEventSubscriber
    {
        #region Properties

        public Guid InstanceId { get; private set; }

        #endregion

        public WorkflowContextSubscriber(IWorkflow a_workflow, Guid a_instanceId)
        {           
            InstanceId = a_instanceId;
        } 
       
        #region IEventSubscriber Members

        public void Subscribe(IStateMachine a_machine)
        {
            a_machine.BeforeOperation += SetContext;
            a_machine.AfterOperation += ResetContext;
            // Resetting on exceptions as well means the context is cleared whether an operation
            // ends normally or by failure.
            a_machine.OperationException += ResetContext;
            a_machine.StateChanged += SetContext;
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// The same handler serves both the start of an operation and each state change, so the
        /// context always holds the latest state reported by the event.
        /// </summary>
        private void SetContext(object sender, StateEventArgs e)
        {
            var process = WorkflowContext.CurrentProcess;
            process.Id = InstanceId;
            process.State = e.CurrentState;
        }

        private void ResetContext(object sender, StateEventArgs e)
        {
            var process = WorkflowContext.CurrentProcess;
            process.Id = Guid.Empty;
            process.State = null;
        }
        #endregion
    }
}
