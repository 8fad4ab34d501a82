/*
 * Builds and reads the .wtf package, a zip archive holding a workflow instance's exported
 * monitoring data. Export collects a map from entry name to a deferred writer: a manifest, one
 * file per data item of each instance, a per-instance snapshot file holding an XInclude line that
 * points into the Snapshots folder, and every snapshot definition the items require. PackAllToZip
 * then writes all entries in one pass, to a file or to memory. Import extracts the archive into a
 * temporary directory and parses the manifest back into a WorkflowInfo and the optional level and
 * date filters. It then hands the directory to an import context, and the directory is disposed
 * together with that context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Providers.Context;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl
{
    public static class ExportTrackingHelper
    {
        /// <summary>
        /// Middle part of per-instance and per-snapshot entry names, as in {guid:N}.snapshot.xml;
        /// the import context uses the same text to pick these files out of its path map.
        /// </summary>
        internal const string SNAPSHOT_ITEM_TYPE = "snapshot";
        /// <summary>
        /// Entry name of the manifest; it has no .xml extension, so the import context's scan of
        /// *.xml files never picks it up.
        /// </summary>
        private const string MANIFEST = "!MANIFEST";
        private const string SNAPSHOT_PATH = "Snapshots";
        /// <summary>
        /// {0:N} takes the workflow TypeId as 32 hex digits without hyphens, and Sm_snapshotInclude
        /// parses exactly this text back on import.
        /// </summary>
        private const string SNAPSHOT_INCLUDE = "<xi:include href=\"Snapshots\\{0:N}.snapshot.xml\" xmlns:xi=\"http://www.w3.org/2003/XInclude\" />";
        /// <summary>
        /// Without Multiline, ^ and $ anchor the whole file content (one trailing newline is
        /// tolerated), so any other text in the file makes the match fail.
        /// </summary>
        private static readonly Regex Sm_snapshotInclude = new Regex("^<xi:include href=\"Snapshots\\\\(?<id>[\\d\\w]+)\\.snapshot\\.xml\" xmlns:xi=\"http:\\/\\/www\\.w3\\.org\\/2003\\/XInclude\" \\/>$", RegexOptions.Compiled | RegexOptions.ExplicitCapture);

        public static string GetPackageFileName(ProcessDataProviderContextBase a_rootContext)
        {
            // Example: a workflow named Order.xml gives Order_ followed by the instance id in N
            // format and .wtf; GetFileNameWithoutExtension also drops any folder part of the name.
            return $"{Path.GetFileNameWithoutExtension(a_rootContext.WorkflowInfo.Name)}_{a_rootContext.WorkflowInfo.InstanceId:N}.wtf";
        }

        public static void CreateExportPackage(ProcessDataProviderExportContext a_rootContext, 
            IDictionary<Guid, IList<IProcessDataItem>> a_processDataItems, 
            string a_path,
            int? a_parentLevel,
            int? a_childLevel,
            DateTime? a_dateFrom,
            DateTime? a_dateTo)
        {
            // File.Create overwrites an existing file at a_path.
            using (var stream = File.Create(a_path))
            {
                CreateExportPackage(a_rootContext, a_processDataItems, stream, a_parentLevel, a_childLevel, a_dateFrom, a_dateTo);
            }
        }

        public static byte[] CreateExportPackage(ProcessDataProviderExportContext a_rootContext,
            IDictionary<Guid, IList<IProcessDataItem>> a_processDataItems,
            int? a_parentLevel,
            int? a_childLevel,
            DateTime? a_dateFrom,
            DateTime? a_dateTo)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                CreateExportPackage(a_rootContext, a_processDataItems, stream, a_parentLevel, a_childLevel, a_dateFrom, a_dateTo);
                // The archive has already closed the stream inside the private overload, but
                // MemoryStream.ToArray still returns the buffer of a closed stream.
                return stream.ToArray();
            }
        }

        public static ProcessDataProviderImportContext ImportPackage(string a_zipFile,
            out int? a_parentLevel,
            out int? a_childLevel,
            out DateTime? a_dateFrom,
            out DateTime? a_dateTo)
        {
            var directory = new RentaRel.Framework.IO.TempDirectory();
            // A fresh temporary directory per import; the extracted files must stay on disk for
            // the whole life of the returned context, which reads them lazily.
            System.IO.Compression.ZipFile.ExtractToDirectory(a_zipFile, directory.Path);

            // WorkflowInfo.Name comes from the archive file name, not from the manifest.
            var info = ReadManifest(a_zipFile, directory.Path, out a_parentLevel, out a_childLevel, out a_dateFrom, out a_dateTo);
            var context = new ProcessDataProviderImportContext(directory.Path, info);
            // Cleanup is tied to the context, so the caller must dispose the returned context to
            // release the extracted files.
            context.Disposed += (s, e) => directory.Dispose();
            return context;
        }

        public static Guid GetSnapshotId(string a_filePath, Guid a_instanceId)
        {
            // Treats the folder of a_filePath as the package root; when the file is not an include
            // line, a_instanceId comes back unchanged.
            return GetSnapshotId(Path.GetDirectoryName(a_filePath), a_filePath, a_instanceId);
        }

        private static void CreateExportPackage(ProcessDataProviderExportContext a_rootContext,
            IDictionary<Guid, IList<IProcessDataItem>> a_processDataItems,
            Stream a_stream,
            int? a_parentLevel,
            int? a_childLevel,
            DateTime? a_dateFrom,
            DateTime? a_dateTo)
        {
            var monitor = ObjectBuilder.GetInstance<IWorkflowProcessMonitorService>();
            // Writers run later, inside PackAllToZip; Add throws ArgumentException on a repeated
            // name, for example two items of the same type under one instance.
            var toZip = new Dictionary<string, Action<StreamWriter>>
            {
                { MANIFEST, w => w.Write(PrepareManifest(a_rootContext, a_parentLevel, a_childLevel, a_dateFrom, a_dateTo)) }
            };
            var usedSnapshots = new HashSet<Guid>();
            foreach (var item in a_processDataItems)
            {
                foreach (var processDataItem in item.Value)
                {
                    // For instance key K and a LogDataItem, Replace and ToLower give the entry
                    // K.log.xml; the import context rebuilds the same suffix to find the file.
                    toZip.Add(string.Format("{0:N}.{1}", item.Key, processDataItem.GetType().Name.Replace("DataItem", ".xml").ToLower()), processDataItem.Write);
                    // A set across all instances, so a snapshot needed by several items is fetched
                    // and packed once.
                    usedSnapshots.UnionWith(processDataItem.RequiredSnapshots());
                }

                // The root instance's info comes from the export context; every other instance is
                // looked up through the monitor service.
                var workflowInfo = item.Key == a_rootContext.WorkflowInfo.InstanceId ? a_rootContext.WorkflowInfo : monitor.GetInfo(item.Key);
                // Declared inside the loop, so each instance's closure writes its own include
                // line.
                var content = string.Format(SNAPSHOT_INCLUDE, workflowInfo.TypeId);
                toZip.Add($"{item.Key:N}.{SNAPSHOT_ITEM_TYPE}.xml", w => w.Write(content));
            }

            foreach (var snapshotId in usedSnapshots)
            {
                // Definitions are fetched now, while entries are collected, and written only when
                // the archive is built.
                var definition = monitor.GetSnapshot(snapshotId);
                // Entries go under the Snapshots folder, so their names cannot collide with
                // instance entries at the archive root.
                toZip.Add($"{SNAPSHOT_PATH}\\{snapshotId:N}.{SNAPSHOT_ITEM_TYPE}.xml", w => w.Write(definition));
            }

            PackAllToZip(toZip, a_stream);
        }

        private static void PackAllToZip(Dictionary<string, Action<StreamWriter>> a_toZip, Stream a_stream)
        {
            // Create mode without leaveOpen, so disposing the archive finishes the zip and also
            // closes a_stream.
            using (var archive = new System.IO.Compression.ZipArchive(a_stream, System.IO.Compression.ZipArchiveMode.Create))
            {
                foreach (var zipChunk in a_toZip)
                {
                    // Disposing the writer flushes it and closes the entry stream, which Create
                    // mode requires before the next entry is created.
                    using (var sw = new StreamWriter(archive.CreateEntry(zipChunk.Key).Open()))
                    {
                        zipChunk.Value(sw);
                    }
                }
            }
        }

        private static string PrepareManifest(ProcessDataProviderExportContext a_context, int? a_parentLevel, int? a_childLevel, DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            // Every line uses the key: value form that ReadManifest splits at the first ": "; the
            // three version lines are written but never read back.
            var sb = new StringBuilder()
                .AppendLine(string.Format("{0}: {1}", "InstanceId", a_context.WorkflowInfo.InstanceId))
                .AppendLine("VBPVersion: " + PlatformVersion.VBPVersion)
                .AppendLine("AppAssembliesVersion: " + PlatformVersion.AppAssembliesVersion)
                .AppendLine("AppVersion: " + PlatformVersion.AppVersion);
            // Each optional filter is written only when set, so ReadManifest leaves the missing
            // ones null.
            if(a_parentLevel.HasValue)
                sb.AppendLine(string.Format("ParentLevel: {0}", a_parentLevel.Value));
            if (a_childLevel.HasValue)
                sb.AppendLine(string.Format("ChildLevel: {0}", a_childLevel.Value));
            if (a_dateFrom.HasValue)
                sb.AppendLine(string.Format("DateFrom: {0:o}", a_dateFrom.Value));
            if (a_dateTo.HasValue)
                sb.AppendLine(string.Format("DateTo: {0:o}", a_dateTo.Value));
            return sb.ToString();
        }

        private static WorkflowInfo ReadManifest(string a_zipFile, string a_directory, 
            out int? a_parentLevel,
            out int? a_childLevel,
            out DateTime? a_dateFrom,
            out DateTime? a_dateTo)
        {
            // The out parameters start as null and are overwritten only by a matching manifest
            // line.
            a_childLevel = a_parentLevel = null;
            a_dateTo = a_dateFrom = null;
            var result = new WorkflowInfo { Name = Path.GetFileNameWithoutExtension(a_zipFile) };
            foreach (var line in File.ReadLines(Path.Combine(a_directory, MANIFEST)))
            {
                // Lines without ": ", or with it at position 0, are skipped, as are unknown keys
                // such as the version lines.
                var index = line.IndexOf(": ");
                if (index > 0)
                {
                    var key = line.Substring(0, index);
                    if (key == "InstanceId")
                    {
                        var value = line.Substring(index + 2);
                        // new Guid throws FormatException on bad text, and int.Parse and
                        // DateTime.Parse below throw the same way.
                        result.InstanceId = new Guid(value);
                    }
                    else if (key == "ParentLevel")
                    {
                        var value = line.Substring(index + 2);
                        a_parentLevel = int.Parse(value);
                    }
                    else if (key == "ChildLevel")
                    {
                        var value = line.Substring(index + 2);
                        a_childLevel = int.Parse(value);
                    }
                    else if (key == "DateFrom")
                    {
                        var value = line.Substring(index + 2);
                        a_dateFrom = DateTime.Parse(value);
                    }
                    else if (key == "DateTo")
                    {
                        var value = line.Substring(index + 2);
                        a_dateTo = DateTime.Parse(value);
                    }
                }
            }

            // The per-instance snapshot entry for the manifest's InstanceId is read to resolve
            // TypeId.
            var file = Path.Combine(a_directory, $"{result.InstanceId:N}.{SNAPSHOT_ITEM_TYPE}.xml");
            result.TypeId = GetSnapshotId(a_directory, file, result.InstanceId);
            return result;
        }

        private static Guid GetSnapshotId(string a_directory, string a_filePath, Guid a_instanceId)
        {
            var result = a_instanceId;
            var content = File.ReadAllText(a_filePath);
            var match = Sm_snapshotInclude.Match(content);
            if (match.Success)
            {
                // The captured text is the N-format id written by SNAPSHOT_INCLUDE.
                result = new Guid(match.Groups["id"].Value);
                a_filePath = Path.Combine(a_directory, $"{SNAPSHOT_PATH}\\{result:N}.{SNAPSHOT_ITEM_TYPE}.xml");
            }
            return result;
        }
    }
}
