using System;
using System.Data;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal sealed partial class WorkflowSnapshotLoader
	{
		/// <summary>
		/// Reads a stored snapshot; null when there is none with that id. The definition is
		/// deserialized on first use.
		/// </summary>
		public WorkflowSnapshot Get(Guid a_snapshotId)
		{
			using (var reader = GetSnapshotDataContext().ExecuteReader(Sm_getSnapshot, new ADOParameter("@WDS_ID", a_snapshotId, DbType.Guid)))
			{
				if (!reader.Read())
				{
					return null;
				}

				var versionId = reader.GetGuid(0);
				var xml = Decompress(reader.GetString(1));
				return new WorkflowSnapshot(a_snapshotId, versionId, (xml, new Lazy<WorkflowDefinition>(() => m_definitionSerializer.Deserialize(xml))));
			}
		}
	}
}
