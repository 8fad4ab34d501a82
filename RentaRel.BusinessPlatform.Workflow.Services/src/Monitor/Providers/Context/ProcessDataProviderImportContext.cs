/*
 * Serves monitoring data for a workflow instance from an extracted export package rather than from
 * the live service. The public constructor scans the directory once into a map from Guid to the
 * .xml files whose names start with it, covering instance entries and the Snapshots folder alike.
 * Every derived context (execution index, related instance, inner) shares that map and keeps a
 * reference to the context it came from. Each factory raises a use counter kept by the root.
 * Dispose runs base.Dispose only when the counter, read before its decrement, is zero or less.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl;
using RentaRel.Framework;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Context
{
    public class ProcessDataProviderImportContext
        : ProcessDataProviderContext
    {
        /// <summary>
        /// Null for the root; set on every derived context, so counting always climbs to the root.
        /// </summary>
        private readonly ProcessDataProviderImportContext m_owner;
        /// <summary>
        /// Keys are instance ids for entries at the package root and snapshot ids for files under
        /// Snapshots; values are full file paths.
        /// </summary>
        private readonly IDictionary<Guid, IList<string>> m_paths;
        private readonly Lazy<WorkflowDefinition> m_workflowDefinition;
        /// <summary>
        /// Used only on the root; starts at 0 and rises by one for each derived context created.
        /// </summary>
        private int m_usingCount;

        public override WorkflowInfo WorkflowInfo { get; }

        public override WorkflowDefinition WorkflowDefinition
        {
            get { return m_workflowDefinition.Value; }
        }

        public ProcessDataProviderImportContext(string a_directory, WorkflowInfo a_info)
            : this(ReadFiles(a_directory), a_info)
        {
        }

        private ProcessDataProviderImportContext(IDictionary<Guid, IList<string>> a_paths, WorkflowInfo a_info)
        {
            m_paths = a_paths;
            // Deferred so the snapshot file is read and deserialized only when WorkflowDefinition
            // is first requested.
            m_workflowDefinition = new Lazy<WorkflowDefinition>(GetWorkflowDefinition);
            WorkflowInfo = a_info;
        }

        /// <summary>
        /// For a related instance: shares the file map but has its own info and its own lazy
        /// definition, resolved through the new TypeId.
        /// </summary>
        private ProcessDataProviderImportContext(ProcessDataProviderImportContext a_owner, WorkflowInfo a_info)
            : this(a_owner.m_paths, a_info)
        {
            m_owner = a_owner;
        }

        /// <summary>
        /// For an inner context: shares the owner's lazy definition, so both see one deserialized
        /// definition.
        /// </summary>
        private ProcessDataProviderImportContext(ProcessDataProviderImportContext a_owner)
             : base(a_owner.ExecutionIndex, a_owner.SnapshotId)
        {
            m_owner = a_owner;
            m_paths = a_owner.m_paths;
            m_workflowDefinition = a_owner.m_workflowDefinition;
            WorkflowInfo = a_owner.WorkflowInfo;
        }

        /// <summary>
        /// Keeps the owner's info but builds a new lazy definition, since SnapshotId may differ and
        /// GetWorkflowDefinition tries it first.
        /// </summary>
        private ProcessDataProviderImportContext(ProcessDataProviderImportContext a_owner, int a_executionIndex, Guid? a_snapshotId)
            : base(a_executionIndex, a_snapshotId)
        {
            m_owner = a_owner;
            m_paths = a_owner.m_paths;
            m_workflowDefinition = new Lazy<WorkflowDefinition>(GetWorkflowDefinition);
            WorkflowInfo = a_owner.WorkflowInfo;
        }

        public override ProcessDataProvider CreateProcessDataProvider()
        {
            // Each provider gets the single package file for its item type, or null when the
            // instance has no such file.
            return new ProcessDataProvider()
                .AddProvider(new Import.FileDataProvider<LogDataItem>(WorkflowInfo.InstanceId, GetPackageDataItemsPath<LogDataItem>(WorkflowInfo.InstanceId)))
                .AddProvider(new Import.FileDataProvider<TrackingDataItem>(WorkflowInfo.InstanceId, GetPackageDataItemsPath<TrackingDataItem>(WorkflowInfo.InstanceId)))
                .AddProvider(new Import.FileDataProvider<DetailsDataItem>(WorkflowInfo.InstanceId, GetPackageDataItemsPath<DetailsDataItem>(WorkflowInfo.InstanceId)));
        }

        public override ProcessDataProviderContext ChangeProcessDataProviderContextExecutionIndex(int a_executionIndex, Guid? a_snapshotId)
        {
            IncrementUsing();
            return new ProcessDataProviderImportContext(this, a_executionIndex, a_snapshotId);
        }

        public override ProcessDataProviderContext CreateRelatedProcessDataProviderContext(Guid a_workflowInstanceId)
        {
            IncrementUsing();
            var relatedInfo = new WorkflowInfo { InstanceId = a_workflowInstanceId, Name = a_workflowInstanceId.ToString() };
            IList<string> snapshotId;
            // An instance absent from the package keeps the WorkflowInfo default for TypeId.
            if (m_paths.TryGetValue(a_workflowInstanceId, out snapshotId))
            {
                // Single throws unless that instance has exactly one .snapshot.xml file.
                var snapshotPath = snapshotId.Single(p => p.EndsWith("." + ExportTrackingHelper.SNAPSHOT_ITEM_TYPE + ".xml"));
                relatedInfo.TypeId = ExportTrackingHelper.GetSnapshotId(snapshotPath, a_workflowInstanceId);
            }
            return new ProcessDataProviderImportContext(this, relatedInfo);
        }

        public override ProcessDataProviderContext CreateInnerProcessDataProviderContext()
        {
            IncrementUsing();
            return new ProcessDataProviderImportContext(this) { IsInnerContext = true };
        }

        private string GetPackageDataItemsPath<T>(Guid a_workflowInstanceId)
            where T : IProcessDataItem
        {
            var itemType = typeof(T).Name.Replace("DataItem", ".xml").ToLower();
            // The indexer throws KeyNotFoundException for an instance with no files;
            // SingleOrDefault returns null for no match and throws for more than one.
            return m_paths[a_workflowInstanceId]
                .SingleOrDefault(a => a.EndsWith(itemType));
        }

        private WorkflowDefinition GetWorkflowDefinition()
        {
            IList<string> paths;

            // SnapshotId is tried before TypeId, both through the same map; null is returned when
            // neither key is present.
            if (m_paths.TryGetValue(SnapshotId, out paths) ||
                m_paths.TryGetValue(WorkflowInfo.TypeId, out paths))
            {
                var xml = System.IO.File.ReadAllText(paths.Single(p => p.EndsWith("." + ExportTrackingHelper.SNAPSHOT_ITEM_TYPE + ".xml")));
                var definitionSerializer = ObjectBuilder.GetInstance<IWorkflowDefinitionSerializer>();
                return definitionSerializer.Deserialize(xml);
            }
            
            return null;
        }

        private static IDictionary<Guid, IList<string>> ReadFiles(string a_directory)
        {
            var result = new Dictionary<Guid, IList<string>>();

            // AllDirectories brings the Snapshots folder into the same map; only .xml files are
            // listed.
            foreach (var file in Directory.EnumerateFiles(a_directory, "*.xml", SearchOption.AllDirectories))
            {
                var fileName = Path.GetFileName(file);
                var index = fileName.IndexOf('.');
                if (index > 0)
                {
                    // For a file named with an N-format id followed by .log.xml, the text before
                    // the first dot is the key; a prefix that is not a Guid makes new Guid throw
                    // and stops the scan.
                    var workflowInstanceId = new Guid(fileName.Substring(0, index));
                    if(result.ContainsKey(workflowInstanceId))
                        result[workflowInstanceId].Add(file);
                    else
                        result.Add(workflowInstanceId, new List<string>{ file });
                }
            }
            
            return result;
        }

        private int IncrementUsing()
        {
            if (m_owner != null)
                return m_owner.IncrementUsing();
            // Returns the value before the increment.
            return m_usingCount++;
        }
        
        private int DecrementUsing()
        {
            if (m_owner != null)
                return m_owner.DecrementUsing();
            // Returns the value before the decrement.
            return m_usingCount--;
        }

        public override void Dispose()
        {
            // With two derived contexts the root counter is 2: the first two Dispose calls read 2
            // and 1 and return early, the third reads 0 and runs base.Dispose on its own instance.
            if (DecrementUsing() > 0)
                return;

            base.Dispose();
        }
    }
}
