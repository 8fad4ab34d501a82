/*
 * Serves monitoring data for a live workflow instance by asking the process monitor service
 * instead of reading package files. Workflow info and definition are both fetched lazily on first
 * access. Derived contexts either share these lazies or rebuild the definition, depending on
 * whether the snapshot id can change. Unlike the import context, it keeps no owner or use counter,
 * and a related context starts fresh from the instance id alone.
 */
using System;
using RentaRel.Framework;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Context
{
    public class ProcessDataProviderOnlineContext
        : ProcessDataProviderContext
    {
        /// <summary>
        /// Filled by a monitor lookup only when WorkflowInfo is first read; shared with inner and
        /// execution-index contexts, so the lookup runs once for all of them.
        /// </summary>
        private readonly Lazy<WorkflowInfo> m_workflowInfo;
        private readonly Lazy<WorkflowDefinition> m_workflowDefinition;
        public override WorkflowDefinition WorkflowDefinition => m_workflowDefinition.Value;
        public override WorkflowInfo WorkflowInfo => m_workflowInfo.Value;
        
        public ProcessDataProviderOnlineContext(Guid a_workflowInstanceId, int a_executionIndex, Guid? a_snapshotId)
            : base(a_executionIndex, a_snapshotId)
        {
            m_workflowInfo = new Lazy<WorkflowInfo>(() => GetWorkflowInfo(a_workflowInstanceId));
            m_workflowDefinition = new Lazy<WorkflowDefinition>(GetWorkflowDefinition);
        }
        
        public ProcessDataProviderOnlineContext(Guid a_workflowInstanceId)
        {
            m_workflowInfo = new Lazy<WorkflowInfo>(() => GetWorkflowInfo(a_workflowInstanceId));
            m_workflowDefinition = new Lazy<WorkflowDefinition>(GetWorkflowDefinition);
        }

        /// <summary>
        /// Inner contexts share both lazies as well as the parent's execution index and snapshot
        /// id.
        /// </summary>
        private ProcessDataProviderOnlineContext(ProcessDataProviderOnlineContext a_parent)
            : base(a_parent.ExecutionIndex, a_parent.SnapshotId)
        {
            m_workflowInfo = a_parent.m_workflowInfo; 
            m_workflowDefinition = a_parent.m_workflowDefinition;
        }

        /// <summary>
        /// Needs a new lazy definition because the definition depends on the new SnapshotId.
        /// </summary>
        private ProcessDataProviderOnlineContext(ProcessDataProviderOnlineContext a_owner, int a_executionIndex, Guid? a_snapshotId)
            : base(a_executionIndex, a_snapshotId)
        {
            m_workflowInfo = a_owner.m_workflowInfo;
            m_workflowDefinition = new Lazy<WorkflowDefinition>(GetWorkflowDefinition);
        }

        public override ProcessDataProvider CreateProcessDataProvider()
        {
            // The tracking and details providers are scoped to ExecutionIndex; the log provider
            // takes only the instance id.
            return new ProcessDataProvider()
                .AddProvider(new Online.LogMonitorDataProvider(WorkflowInfo.InstanceId))
                .AddProvider(new Online.TrackingMonitorDataProvider(WorkflowInfo.InstanceId, ExecutionIndex))
                .AddProvider(new Online.OnlineDetailsDataProvider(WorkflowInfo.InstanceId, ExecutionIndex));
        }

        public override ProcessDataProviderContext ChangeProcessDataProviderContextExecutionIndex(int a_executionIndex, Guid? a_snapshotId)
        {
            return new ProcessDataProviderOnlineContext(this, a_executionIndex, a_snapshotId);
        }

        public override ProcessDataProviderContext CreateRelatedProcessDataProviderContext(Guid a_workflowInstanceId)
        {
            // Shares nothing with this context; info for the related instance is looked up afresh.
            return new ProcessDataProviderOnlineContext(a_workflowInstanceId);
        }

        public override ProcessDataProviderContext CreateInnerProcessDataProviderContext()
        {
            return new ProcessDataProviderOnlineContext(this) { IsInnerContext = true };
        }

        private static WorkflowInfo GetWorkflowInfo(Guid a_workflowInstanceId)
        {
            var monitor = ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>();
            return monitor.GetInfo(a_workflowInstanceId);
        }

        private WorkflowDefinition GetWorkflowDefinition()
        {
            // An empty SnapshotId yields no definition and skips the monitor call.
            if(SnapshotId == Guid.Empty)
                return null;

            var monitor = ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>();
            // The same snapshot XML that export packs under the Snapshots folder, deserialized
            // here directly.
            var xml = monitor.GetSnapshot(SnapshotId);
            var definitionSerializer = ObjectBuilder.GetInstance<IWorkflowDefinitionSerializer>();
            return definitionSerializer.Deserialize(xml);
        }
    }
}
