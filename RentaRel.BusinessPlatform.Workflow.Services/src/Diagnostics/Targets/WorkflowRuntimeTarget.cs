/*
 * Reports workflow instances that have stayed loaded in the runtime. WorkflowRuntimeTarget keeps a
 * dictionary of loaded instances keyed by instance id and syncs it with
 * IWorkflowRuntime.LoadedInstances on each collection. Each entry becomes a WorkflowInstanceInfo
 * snapshot with the time elapsed since loading. WorkflowRuntimeDiagnosticData then logs and flags
 * only instances loaded for at least 60 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RentaRel.Framework.Log.MessageExtensions;
using RentaRel.Framework.Log.MessageExtensions.Internal;
using RentaRel.BusinessPlatform.Workflow.Hosting;

namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics.Targets
{
    internal sealed class WorkflowRuntimeTarget : IDiagnosticTarget
    {
        private readonly IWorkflowRuntime m_workflowRuntime;
        private readonly ConcurrentDictionary<Guid, IWorkflowInstanceInfo> m_loadedInstances =
            new ConcurrentDictionary<Guid, IWorkflowInstanceInfo>();

        public WorkflowRuntimeTarget(IWorkflowRuntime a_workflowRuntime)
        {
            m_workflowRuntime = a_workflowRuntime;
        }

        public DiagnosticData CollectDiagnosticData()
        {
            // Stale ids are removed before new ones are added, so the result mirrors the runtime's
            // loaded set at the time of the call.
            CleanUnloadedInstances();
            AddNewInstances();
            return new DiagnosticData
            {
                Entries =
                {
                    {"LoadedInstances", new WorkflowRuntimeDiagnosticData {Data = m_loadedInstances.Values.Select(PrepareWorkflowInstanceInfo).ToArray()}}
                }
            };
        }

        /// <summary>
        /// LoadedTime is the current UTC time minus the instance's Loaded value, so Loaded is
        /// expected in UTC. For example, loaded at 10:00:00 and collected at 10:01:30 gives
        /// 00:01:30.
        /// </summary>
        private static WorkflowInstanceInfo PrepareWorkflowInstanceInfo(IWorkflowInstanceInfo a_loadedInstance)
        {
            return new WorkflowInstanceInfo
            {
                InstanceId = a_loadedInstance.InstanceId,
                CurrentPosition = a_loadedInstance.CurrentPosition,
                LoadedTime = CalculateCurrentLoadTime(DateTime.UtcNow, a_loadedInstance.Loaded)
            };
        }

        private void CleanUnloadedInstances()
        {
            // The set difference is materialised with ToList before any removal, so it is computed
            // once against a single reading of LoadedInstances.
            foreach (var id in m_loadedInstances.Keys
                .Except(m_workflowRuntime.LoadedInstances.Select(i => i.InstanceId)).ToList())
            {
                IWorkflowInstanceInfo removed;
                m_loadedInstances.TryRemove(id, out removed);
            }
        }

        private void AddNewInstances()
        {
            foreach (var workflowInstanceInfo in m_workflowRuntime.LoadedInstances)
            {
                // TryAdd leaves an existing entry alone, so an instance already tracked keeps the
                // info object first seen for its id.
                m_loadedInstances.TryAdd(workflowInstanceInfo.InstanceId, workflowInstanceInfo);
            }
        }

        private static TimeSpan CalculateCurrentLoadTime(DateTime a_currentDate, DateTime a_instanceLoadedTime)
        {
            return a_currentDate - a_instanceLoadedTime;
        }
    }

    [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
    [Serializable]
    public class WorkflowInstanceInfo
    {
        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public string CurrentPosition { get; set; }

        [DataMember]
        public TimeSpan LoadedTime { get; set; }
    }

    [Serializable]
    public class WorkflowRuntimeDiagnosticData : DiagnosticDataEntry
    {
        public override ILogMessageCreatable GetLogMessage()
        {
            var creator = LogMessageCreator.Create("LoadedInstances");
            foreach (var instance in (IEnumerable<WorkflowInstanceInfo>)Data)
            {
                if (LoadTimeExceedsLimit(instance))
                {
                    // Entries are keyed by instance id and read as position, then elapsed time in
                    // constant format, for example "Step1 ~ 00:01:30".
                    creator.Add(instance.InstanceId.ToString(), string.Format("{0} ~ {1:c}", instance.CurrentPosition, instance.LoadedTime));
                }
            }
            return creator;
        }

        public override bool ContainsEssentialInformation()
        {
            return ((IEnumerable<WorkflowInstanceInfo>)Data).Any(LoadTimeExceedsLimit);
        }

        /// <summary>
        /// The threshold is inclusive, so exactly 60 seconds counts. Data must be an
        /// IEnumerable&lt;WorkflowInstanceInfo&gt;, which the array built by CollectDiagnosticData
        /// is.
        /// </summary>
        private bool LoadTimeExceedsLimit(WorkflowInstanceInfo a_instanceInfo)
        {
            return a_instanceInfo.LoadedTime >= TimeSpan.FromSeconds(60);
        }
    }
}
