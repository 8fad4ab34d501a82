using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
    /// <summary>
    /// The workflow instance whose operation runs on the current thread, for code called from it (e.g. outgoing
    /// service calls that carry the instance's tracking data).
    /// </summary>
    public static class WorkflowContext
    {
        [ThreadStatic]
        private static ProcessContext Sm_currentProcess;

        /// <summary>
        /// Gets the current thread's process; its id is empty when no operation runs.
        /// </summary>
        public static ProcessContext CurrentProcess => Sm_currentProcess ?? (Sm_currentProcess = new ProcessContext());

        /// <summary>
        /// An instance and the state it is at.
        /// </summary>
        public sealed class ProcessContext
        {
            public Guid Id { get; set; }

            public IStateRepresentation State { get; set; }
        }
    }
}
