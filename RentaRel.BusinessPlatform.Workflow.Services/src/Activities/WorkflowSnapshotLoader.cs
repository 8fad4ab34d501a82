/*
 * Stores workflow definition snapshots in the WORKFLOW_TASKS data context and can compress the
 * definition text. GetOrCreate passes the id, the version id and the definition text to the
 * InsertWorkflowSnapshot stored procedure. It builds the WorkflowSnapshot from the id the
 * procedure hands back. Compress and Decompress form a pair: the configured level decides between
 * raw text and Base64 of deflated UTF-8 bytes, and Decompress tells the two forms apart by the
 * first character.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
	internal sealed partial class WorkflowSnapshotLoader : IWorkflowSnapshotLoader
	{
		private const string InsertWorkflowSnapshot = "dbo.InsertWorkflowSnapshot";
		private readonly IWorkflowDefinitionSerializer m_definitionSerializer;
		private readonly IWorkflowServicesConfiguration m_workflowServicesConfiguration;

		IDataContext GetSnapshotDataContext() => DataContext.Current("WORKFLOW_TASKS");

		/// <summary>
		/// Reads the version id and the stored definition of one snapshot. The definition may be in
		/// either form that Compress produces.
		/// </summary>
		private static readonly string Sm_getSnapshot = "SELECT WDS_VERSION_ID,WDS_DEFINITION FROM WORKFLOW_DEFINITION_SNAPSHOT WHERE WDS_ID=@WDS_ID";

		public WorkflowSnapshotLoader(IWorkflowDefinitionSerializer a_definitionSerializer, IWorkflowServicesConfiguration a_workflowServicesConfiguration)
		{
			m_definitionSerializer = a_definitionSerializer;
			m_workflowServicesConfiguration = a_workflowServicesConfiguration;
		}

		/// <summary>
		/// Only the text in Item1 is stored. The lazily built definition in Item2 goes into the
		/// snapshot without being evaluated.
		/// </summary>
		public WorkflowSnapshot GetOrCreate(Guid a_versionId, (string, Lazy<WorkflowDefinition>) a_definition, Guid a_id)
		{
			var dataContext = GetSnapshotDataContext();

			var command = dataContext.GetCommand();
			command.CommandText = InsertWorkflowSnapshot;
			command.CommandType = CommandType.StoredProcedure;
			// ADO.NET reads this value in seconds.
			command.CommandTimeout = 180;

			var snapshotIdParam = command.CreateParameter();
			snapshotIdParam.ParameterName = "@Id";
			snapshotIdParam.Value = a_id;
			snapshotIdParam.DbType = DbType.Guid;
			// InputOutput lets the procedure return an id in this parameter, and that value is
			// read back once the command has run.
			snapshotIdParam.Direction = ParameterDirection.InputOutput;
			command.Parameters.Add(snapshotIdParam);

			var snapshotParams = new[]
			{
				new ADOParameter("@VersionId", a_versionId, DbType.Guid),
				new ADOParameter("@WorkflowDefinition", Compress(a_definition.Item1), DbType.String)
			};

			dataContext.ExecuteNonQuery(command, snapshotParams);
			// The returned snapshot carries the value the procedure left in @Id, not the argument
			// as it was passed.
			a_id = (Guid) snapshotIdParam.Value;
			return new WorkflowSnapshot(a_id, a_versionId, a_definition);
		}

		private string Compress(string a_workflowDefinition)
		{
			// At NoCompression the plain text is stored.
			if (m_workflowServicesConfiguration.SnapshotCompressionLevel == CompressionLevel.NoCompression)
			{
				return a_workflowDefinition;
			}

			using (var uncompressedStream = new MemoryStream(Encoding.UTF8.GetBytes(a_workflowDefinition)))
			{
				using (var compressedStream = new MemoryStream())
				{
					// The compressor must be disposed before ToArray so that the final deflate
					// block reaches compressedStream. Disposing it also closes compressedStream,
					// but ToArray still works on a closed MemoryStream.
					using (var compressor = new DeflateStream(
						compressedStream,
						m_workflowServicesConfiguration.SnapshotCompressionLevel))
					{
						uncompressedStream.CopyTo(compressor);
					}

					return Convert.ToBase64String(compressedStream.ToArray());
				}
			}
		}

		private string Decompress(string a_workflowDefinition)
		{
			// The Base64 alphabet has no '<'. Text that starts with '<' can therefore only have
			// been stored uncompressed, so rows written at any compression level can be read back.
			if (a_workflowDefinition.StartsWith("<"))
			{
				return a_workflowDefinition;
			}

			using (var compressedStream = new MemoryStream(Convert.FromBase64String(a_workflowDefinition)))
			{
				using (var uncompressedStream = new MemoryStream())
				{
					using (var decompressor = new DeflateStream(compressedStream, CompressionMode.Decompress))
					{
						decompressor.CopyTo(uncompressedStream);
					}

					byte[] uncompressedBytes = uncompressedStream.ToArray();
					return Encoding.UTF8.GetString(uncompressedBytes);
				}
			}
		}
	}
}
