/*
 * Produces SQL text from a workflow definition fetched by version id through the process monitor
 * service. Every script file opens with the private WriteInsertWorkflowSnapshot block, which
 * declares @TypeId, @VersionId and @WorkflowDefinition and calls dbo.InsertWorkflowSnapshot. The
 * two resume variants then append declarations, default SET lines and an EXEC that reuses those
 * variables, so the snapshot block must come first in the same batch. WriteXmlSnapshot skips SQL
 * and writes the raw definition. Each public method creates or overwrites its target file.
 */
using System;
using System.IO;
using System.Text;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl
{
    /// <summary>
    /// Writes SQL Server scripts that register a definition snapshot and optionally resume
    /// instances onto it. The files are UTF-8 with a BOM.
    /// </summary>
    public sealed class ScriptGenerator
    {
        private readonly IWorkflowProcessMonitorService m_processMonitor;

        public ScriptGenerator(IWorkflowProcessMonitorService a_processMonitor)
        {
            m_processMonitor = a_processMonitor;
        }

        public void WriteInsertWorkflowSnapshot(Guid a_versionId, string a_targetFileName)
        {
            using (var sw = new StreamWriter(a_targetFileName, false, new UTF8Encoding(true)))
            {
                WriteInsertWorkflowSnapshot(a_versionId, sw);
            }
        }
        public void WriteUpdateResumeWorkflowInstances(Guid a_versionId, string a_targetFileName)
        {
            using (var sw = new StreamWriter(a_targetFileName, false, new UTF8Encoding(true)))
            {
                WriteInsertWorkflowSnapshot(a_versionId, sw);

                // The EXEC below passes @VersionId and @TypeId, which are declared and set only in
                // the snapshot block written just above.
                sw.WriteLine();
                sw.WriteLine("DECLARE @SnapshotCreatedBefore datetime");
                sw.WriteLine("DECLARE @SnapshotCreatedAfter datetime");
                sw.WriteLine("DECLARE @Status int");
                sw.WriteLine();
                sw.WriteLine("-- TODO: Set parameter values here.");
                sw.WriteLine();
                sw.WriteLine("SET @SnapshotCreatedBefore=NULL");
                sw.WriteLine("SET @SnapshotCreatedAfter=NULL");
                // The script defaults to status 8 (Idle); its comment offers 128 (Exception) as
                // the alternative.
                sw.WriteLine("SET @Status=8 --Idle (opt. 128 - Exception)");
                sw.WriteLine();
                sw.WriteLine("EXEC dbo.UpdateResumeWorkflowInstances @VersionId,@TypeId,@SnapshotCreatedBefore,@SnapshotCreatedAfter,@Status");
            }
        }

        /// <summary>
        /// This script extends the resume script with target and current state variables, whose
        /// placeholders must be replaced before it runs.
        /// </summary>
        public void WriteUpdateResumeWorkflowInstancesAt(Guid a_versionId, string a_targetFileName)
        {
            using (var sw = new StreamWriter(a_targetFileName, false, new UTF8Encoding(true)))
            {
                WriteInsertWorkflowSnapshot(a_versionId, sw);

                sw.WriteLine();
                sw.WriteLine("DECLARE @TargetState varchar(8000)");
                sw.WriteLine("DECLARE @CurrentState varchar(8000)");
                sw.WriteLine("DECLARE @TransformProcedure varchar(8000)");
                sw.WriteLine("DECLARE @SnapshotCreatedBefore datetime");
                sw.WriteLine("DECLARE @SnapshotCreatedAfter datetime");
                sw.WriteLine("DECLARE @Status int");
                sw.WriteLine();
                sw.WriteLine("-- TODO: Set parameter values here.");
                sw.WriteLine();
                // The angle-bracket placeholders are left for the operator to fill in; the script
                // will not run until they are replaced.
                sw.WriteLine("SET @TargetState=<TargetState,varchar(8000),>");
                sw.WriteLine("SET @CurrentState=<CurrentState,varchar(8000),>");
                sw.WriteLine();
                sw.WriteLine("SET @TransformProcedure=NULL");
                sw.WriteLine("SET @SnapshotCreatedBefore=NULL");
                sw.WriteLine("SET @SnapshotCreatedAfter=NULL");
                sw.WriteLine("SET @Status=8 --Idle (opt. 128 - Exception)");
                sw.WriteLine();
                sw.WriteLine("EXEC dbo.UpdateResumeWorkflowInstancesAt @VersionId,@TypeId,@TargetState,@CurrentState,@SnapshotCreatedBefore,@SnapshotCreatedAfter,@Status");
            }
        }

        /// <summary>
        /// The definition is written as it is, without the quote doubling and $( splitting that the
        /// SQL scripts apply.
        /// </summary>
        public void WriteXmlSnapshot(Guid a_versionId, string a_targetFileName)
        {
            var def = m_processMonitor.GetDefinition(a_versionId);
            using (var sw = new StreamWriter(a_targetFileName, false, new UTF8Encoding(true)))
            {
                sw.Write(def);
            }
        }

        private void WriteInsertWorkflowSnapshot(Guid a_versionId, StreamWriter a_writer)
        {
            var def = m_processMonitor.GetDefinition(a_versionId);
            a_writer.Write("/****** Script date: ");
            // The timestamp is formatted by DateTime.ToString under the current culture, so its
            // layout depends on the machine that writes the script.
            a_writer.Write(DateTime.UtcNow);
            a_writer.WriteLine(" ******/");
            a_writer.WriteLine();
            a_writer.WriteLine("DECLARE @TypeId uniqueidentifier");
            a_writer.WriteLine("DECLARE @VersionId uniqueidentifier");
            a_writer.WriteLine("DECLARE @WorkflowDefinition nvarchar(max)");
            a_writer.WriteLine();
            // newid() is only the initial value, since the procedure sets @TypeId through its
            // OUTPUT parameter.
            a_writer.WriteLine("SET @TypeId=newid()");
            a_writer.WriteLine(string.Format("SET @VersionId='{0}'", a_versionId));
            // For a definition O'a$(b), the emitted line is SET
            // @WorkflowDefinition=N'O''a'+N'$'+N'(b)'.
            a_writer.Write("SET @WorkflowDefinition=N'");
            // Quotes are doubled for the N'...' literal. "$(" is split into separate concatenated
            // literals so sqlcmd does not treat it as a variable reference.
            a_writer.Write(def.Replace("'", "''").Replace("$(", "'+N'$'+N'("));
            a_writer.WriteLine("'");
            a_writer.WriteLine();
            // Because @TypeId is an OUTPUT argument, any resume EXEC appended after this block
            // uses the type id that the procedure returns.
            a_writer.WriteLine("EXEC dbo.InsertWorkflowSnapshot @VersionId,@WorkflowDefinition,@TypeId OUTPUT");
        }
    }
}
