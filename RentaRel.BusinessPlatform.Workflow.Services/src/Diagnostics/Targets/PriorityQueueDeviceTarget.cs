/*
 * Exposes the task count of a PriorityQueueDevice as a "Tasks" diagnostic entry; the count is
 * taken each time data is collected.
 */
using System.Linq;
using RentaRel.Framework.Log.MessageExtensions;
using RentaRel.Framework.Log.MessageExtensions.Internal;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;

namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics.Targets
{
    internal sealed class PriorityQueueDeviceTarget : IDiagnosticTarget
    {
        private PriorityQueueDevice m_priorityQueueDevice;

        public PriorityQueueDeviceTarget(PriorityQueueDevice a_priorityQueueDevice)
        {
            m_priorityQueueDevice = a_priorityQueueDevice;
        }

        public DiagnosticData CollectDiagnosticData()
        {
            return new DiagnosticData
            {
                Entries =
                {
                    {"Tasks", new PriorityQueueDeviceDiagnosticData {Data = m_priorityQueueDevice.Tasks.Count()}}
                }
            };
        }
    }

    [System.Serializable]
    public class PriorityQueueDeviceDiagnosticData : DiagnosticDataEntry
    {
        public override ILogMessageCreatable GetLogMessage()
        {
            return LogMessageCreator.Create(nameof(PriorityQueueDeviceDiagnosticData))
                .Add("TaskCount", Data.ToString());
        }

        public override bool ContainsEssentialInformation()
        {
            // Data must hold a boxed int, as set by CollectDiagnosticData, or the cast throws. The
            // entry is essential only when at least one task is queued.
            return (int)Data > 0;
        }
    }
}
