/*
 * Abstract context that binds a workflow definition to one execution index and an optional
 * snapshot id, on top of the workflow info and provider factory from the base context. Subclasses
 * supply the definition and three factories that derive new contexts: one for another execution
 * index and snapshot, one for a related workflow instance, and one inner context.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online;
using RentaRel.Framework;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Context
{
    public abstract class ProcessDataProviderContext : ProcessDataProviderContextBase
    {
        private readonly Guid? m_snapshotId;

        public abstract WorkflowDefinition WorkflowDefinition { get; }
        public int ExecutionIndex { get; }
        public bool IsInnerContext { get; protected set; }

        /// <summary>
        /// When no snapshot id was given, this falls back to WorkflowInfo.TypeId, so a context
        /// built with the parameterless constructor yields the type id.
        /// </summary>
        protected Guid SnapshotId { get { return m_snapshotId ?? WorkflowInfo.TypeId; } }

        protected ProcessDataProviderContext()
        {
            ExecutionIndex = 0;
        }

        protected ProcessDataProviderContext(int a_executionIndex, Guid? a_snapshotId)
        {
            ExecutionIndex = a_executionIndex;
            m_snapshotId = a_snapshotId;
        }

        public abstract ProcessDataProviderContext ChangeProcessDataProviderContextExecutionIndex(int a_executionIndex, Guid? a_snapshotId);
        public abstract ProcessDataProviderContext CreateRelatedProcessDataProviderContext(Guid a_workflowInstanceId);
        public abstract ProcessDataProviderContext CreateInnerProcessDataProviderContext();
    }
}
