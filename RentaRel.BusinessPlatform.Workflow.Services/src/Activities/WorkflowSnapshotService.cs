/*
 * Caches workflow snapshots in memory in front of a snapshot loader. GetOrCreate merges the
 * workflow for a version and looks the merged text up in a per-version map from text to snapshot
 * id. Only on a miss does it ask the loader to store a snapshot under a fresh id, and then it
 * records that snapshot in both maps. LoadSnapshot reads by snapshot id from the same id map,
 * falls back to the loader on a miss, and caches what the loader returns.
 */
using System;
using System.Collections.Concurrent;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal sealed class WorkflowSnapshotService : IWorkflowSnapshotService
	{
		/// <summary>
		/// Maps snapshot id to snapshot. Both methods fill it.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, WorkflowSnapshot> m_definitions = new ConcurrentDictionary<Guid, WorkflowSnapshot>();

		/// <summary>
		/// Maps version id to a map from merged definition text to snapshot id.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, Lazy<ConcurrentDictionary<string, Guid>>> m_snapshots =
			new ConcurrentDictionary<Guid, Lazy<ConcurrentDictionary<string, Guid>>>();

		private readonly IWorkflowSnapshotLoader m_snapshotLoader;
		private readonly IWorkflowMergeService m_mergeService;

		public WorkflowSnapshotService(
			IWorkflowSnapshotLoader a_snapshotLoader,
			IWorkflowMergeService a_mergeService)
		{
			m_snapshotLoader = a_snapshotLoader;
			m_mergeService = a_mergeService;
		}

		public WorkflowSnapshot GetOrCreate(Guid a_versionId)
		{
			// The merge runs on every call, even on a cache hit, because the merged text is the
			// lookup key.
			var mergedDefinition = m_mergeService.MergeWorkflow(a_versionId);
			var dictionary = m_snapshots.GetOrAdd(a_versionId, new Lazy<ConcurrentDictionary<string, Guid>>());

			// For example, two calls for the same version with identical merged text both get the
			// snapshot stored by the first call. If the merged text changes, a new snapshot is
			// stored, and the old one stays cached under its own id.
			if (dictionary.Value.TryGetValue(mergedDefinition.Item1, out Guid snapshotId))
			{
				return m_definitions[snapshotId];
			}

			// workflow for current base version isn't grabbed, we need load it from database
			var snapshot = m_snapshotLoader.GetOrCreate(a_versionId, mergedDefinition, Guid.NewGuid());

			// store workflow for future usages
			m_definitions.AddOrUpdate(snapshot.Id, snapshot, (guid, workflowSnapshot) => snapshot);
			// This entry is added after m_definitions, so an id found through the text map already
			// resolves in the indexer lookup above.
			dictionary.Value.AddOrUpdate(mergedDefinition.Item1, snapshot.Id, (s, guid) => snapshot.Id);

			return snapshot;
		}

		public WorkflowSnapshot LoadSnapshot(Guid a_snapshotId)
		{
			if (m_definitions.TryGetValue(a_snapshotId, out WorkflowSnapshot workflowSnapshot))
			{
				return workflowSnapshot;
			}

			var snapshot = m_snapshotLoader.Get(a_snapshotId);

			if (snapshot == null)
			{
				// A snapshot id that neither the cache nor the loader knows ends in this
				// exception, which names the id.
				throw new WorkflowSnapshotServiceException(WorkflowServices.WorkflowSnapshotServiceLoadSnapshotNieZnalezionoMigawkiSnapshotUProcesuOId + a_snapshotId + ".");
			}

			// add snapshot to collection
			return m_definitions.AddOrUpdate(a_snapshotId, snapshot, (guid, snapshot1) => snapshot);
		}
	}
}
