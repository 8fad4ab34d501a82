/*
 * Context for exporting a workflow instance. It loads the instance's workflow info lazily from the
 * process monitor service and builds a ProcessDataProvider that combines export providers for log,
 * tracking and details data. The static overload lets callers bound the export by date, while the
 * instance overload passes no bounds.
 */
using System;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Export;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Online;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Context
{
    public class ProcessDataProviderExportContext : ProcessDataProviderContextBase
    {
        private readonly Lazy<WorkflowInfo> m_workflowInfo;

        public override WorkflowInfo WorkflowInfo { get { return m_workflowInfo.Value; } }

        public ProcessDataProviderExportContext(Guid a_workflowInstanceId)
        {
            // Lazy defers the service call until WorkflowInfo is first read and caches the result
            // for later reads.
            m_workflowInfo = new Lazy<WorkflowInfo>(() => GetWorkflowInfo(a_workflowInstanceId));
        }

        public override ProcessDataProvider CreateProcessDataProvider()
        {
            // Reading InstanceId from the loaded info is what triggers the lazy lookup.
            return CreateProcessDataProvider(WorkflowInfo.InstanceId, null, null);
        }

        public static ProcessDataProvider CreateProcessDataProvider(Guid a_workflowInstanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            return new ProcessDataProvider()
                .AddProvider<IDataProvider<LogDataItem>>(new ExportLogDataProvider(a_workflowInstanceId, a_dateFrom, a_dateTo))
                .AddProvider<IDataProvider<TrackingDataItem>>(new ExportTrackingDataProvider(a_workflowInstanceId, a_dateFrom, a_dateTo))
                .AddProvider<IDataProvider<DetailsDataItem>>(new ExportDetailsDataProvider(a_workflowInstanceId, a_dateFrom, a_dateTo));
        }

        private static WorkflowInfo GetWorkflowInfo(Guid a_workflowInstanceId)
        {
            return ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>().GetInfo(a_workflowInstanceId);
        }
    }
}
