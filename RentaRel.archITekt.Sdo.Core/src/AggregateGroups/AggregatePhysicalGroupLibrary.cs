/*
 * Keeps a lookup of file-level aggregate groups. Each source file whose content is not just one
 * aggregate named after the file becomes one description that merges all of that file's
 * aggregates. Groups are rebuilt when the file tree is refreshed or files are imported, and single
 * groups are replaced or dropped as the source reports changed or removed files. The source's own
 * per-aggregate events are passed on alongside the group events. The first build runs only after
 * StartProcessing, and every access to the lookup takes _lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.AggregateGroups
{
    public class AggregatePhysicalGroupLibrary : IAggregateDescriptionSource, IDisposable, IAsyncSource
    {
        /// <summary>
        /// Stamped on every group as its AggregateType, which the list view shows as the item's
        /// calculation.
        /// </summary>
        public static string AggregateType = "AggregatePhysicalGroupLibrary";

        private readonly IFileBasedAggregateDescriptionSource _source;
        private readonly Task _initTask;

        private readonly object _lock = new object();

        /// <summary>
        /// Holds only file groups, not the source's individual aggregates, keyed by group id and
        /// guarded by _lock.
        /// </summary>
        private readonly Dictionary<AggregateGlobalId, AggregateDescription> _byNameLookup =
            new Dictionary<AggregateGlobalId, AggregateDescription>();

        public event EventHandler<EventArgs<AggregateDescription>> AggregateChanged;
        public event EventHandler<EventArgs<AggregateDescription>> AggregateRemoved;

        public AggregatePhysicalGroupLibrary(IFileBasedAggregateDescriptionSource source, IFileSystemWatch watch)
        {
            _source = source;
            // The source's per-aggregate events are re-raised as this library's events, so
            // subscribers receive both single-aggregate and group changes.
            _source.AggregateChanged += OnAggregateChanged;
            _source.AggregateRemoved += OnAggregateRemoved;
            _source.FileChanged += OnSdoFileChanged;
            _source.FileRemoved += OnSdoFileRemoved;
            watch.FileTreeRefreshed += OnFileTreeRefreshed;
            watch.FilesImported += OnFileTreeRefreshed;
            // Created but not started. StartProcessing runs it, and ReadAllAsync waits for it. It
            // waits for the source's first load, or the groups would be built from an empty source.
            _initTask = new Task(() => { _source.ReadAllAsync().Wait(); RefreshGroups(); }); 
        }

        public void StartProcessing()
        {
            // Task.Start throws on a task that is running or finished, so this check makes
            // repeated calls harmless.
            if (_initTask.Status == TaskStatus.Created)
                _initTask.Start();
        }

        private void OnFileTreeRefreshed(object sender, EventArgs e)
        {
            RefreshGroups();
        }

        private void RefreshGroups()
        {
            lock (_lock)
            {
                // Grouping by File yields each definition file once, and the indexer overwrites
                // any entry with the same id; no change events are raised here.
                foreach (var sdoFile in _source.ReadAll().GroupBy(i=>i.File).Select(i=>i.Key).Where(i=>!SimpleFile(i)))
                {
                    AddToLookup(FileToAggregate(sdoFile));
                }
            }
        }

        private void OnSdoFileRemoved(object sender, EventArgs<SdoAggregateDefinition> e)
        {
            lock (_lock)
            {
                // If no group is stored under the file's id, as for a simple file, nothing is
                // removed and no event is raised.
                var id = IdForFile(e.Value);
                var aggregateDescription = _byNameLookup.GetIfPresent(id);
                if(aggregateDescription == null)
                    return;
                if(_byNameLookup.Remove(id))
                    AggregateRemoved?.Invoke(this, new EventArgs<AggregateDescription>(aggregateDescription));
            }
        }

        private void OnSdoFileChanged(object sender, EventArgs<SdoAggregateDefinition> e)
        {
            // A file that became simple loses its group, so the change is handled as a removal.
            // For example, a file named Sales that now holds only the aggregate Sales is removed.
            if (SimpleFile(e.Value))
            {
                OnSdoFileRemoved(sender, e);
                return;
            }
         
            lock (_lock)
            {
                // Rebuilt from the file's current content, then stored over any older entry;
                // AggregateChanged fires for new and updated groups alike, with _lock still held
                // while handlers run.
                var group = FileToAggregate(e.Value);
                _byNameLookup.Remove(group.GlobalUniqueId);
                AddToLookup(group);
                AggregateChanged?.Invoke(this, new EventArgs<AggregateDescription>(group));
            }
        }

        private static bool SimpleFile(SdoAggregateDefinition sdo)
        {
            // Uses ordinal, case-sensitive ==, so aggregate "sales" in file Sales is not simple;
            // files with zero or several aggregates never count as simple.
            return sdo.Aggregates.Count == 1 && sdo.Aggregates.First().Name == Path.GetFileNameWithoutExtension(sdo.FileName);
        }

        private void AddToLookup(AggregateDescription group)
        {
            // The indexer replaces an existing entry instead of throwing as Add would.
            _byNameLookup[group.GlobalUniqueId] = group;
        }

        private static AggregateDescription FileToAggregate(SdoAggregateDefinition fileDefinition)
        {
            // Named after the file without extension. Outputs are deduplicated by name and
            // dependencies by their own equality, and every aggregate of the file becomes a
            // dependant, which ToNodesByDependantNodes follows. Aggregates A with outputs x, y and
            // B with y, z give the outputs x, y and z.
            return new AggregateDescription(Path.GetFileNameWithoutExtension(fileDefinition.FileName), fileDefinition, AggregateClass.File)
            {
                Outputs = fileDefinition
                    .Aggregates
                    .SelectMany(i => i.Outputs)
                    .DistinctBy(i => i.Name)
                    .ToList(),
                DependantAggregates =
                    fileDefinition
                        .Aggregates
                        .ToList(),
                AggregateType = AggregateType,
                Dependencies = 
                    fileDefinition
                    .Aggregates
                        .SelectMany(i => i.Dependencies)
                        .Distinct()
                        .ToList()
            };
        }

        private static AggregateGlobalId IdForFile(SdoGeneralDefinition file)
        {
            // Combines the file's output path with its extension-less name within the file's data
            // space.
            return new AggregateGlobalId(file.DataSpace, AggregatePath.Combine(file.OutputPath, Path.GetFileNameWithoutExtension(file.FileName)));
        }

        /// <summary>
        /// The sender is replaced by this library; the event args are passed on as received.
        /// </summary>
        private void OnAggregateRemoved(object sender, EventArgs<AggregateDescription> e) => AggregateRemoved?.Invoke(this, e);
        private void OnAggregateChanged(object sender, EventArgs<AggregateDescription> e) => AggregateChanged?.Invoke(this, e);

        public AggregateDescription GetAggregateOrNull(string dataSpace, string fullName)
        {
            lock (_lock)
            {
                // Returns null when no group has that id; the source's individual aggregates are
                // not found here.
                return _byNameLookup.GetIfPresent(new AggregateGlobalId(dataSpace, fullName));
            }
        }

        /// <summary>
        /// The action runs when the init task ends, including when it faulted, and never runs if
        /// StartProcessing is not called.
        /// </summary>
        public void RegisterOnReady(Action action) => _initTask.ContinueWith((t) => action(), TaskContinuationOptions.ExecuteSynchronously);

        public async Task<IEnumerable<AggregateDescription>> ReadAllAsync()
        {
            // The init task is created unstarted, so this await waits until StartProcessing runs;
            // if initialisation faulted, the exception is rethrown here.
            if (!_initTask.IsCompleted)
                await _initTask;
            return ReadAll();
        }

        public IEnumerable<AggregateDescription> ReadAll()
        {
            lock (_lock)
            {
                // The values are copied while locked, so callers enumerate a snapshot without
                // holding _lock.
                return _byNameLookup.Values.ToList();
            }
        }

        public AggregateDescription ReadOrNull(AggregateGlobalId id)
        {
            lock (_lock)
            {
                return _byNameLookup.GetIfPresent(id);
            }
        }

        public void Dispose()
        {
            _source.AggregateChanged -= OnAggregateChanged;
            _source.AggregateRemoved -= OnAggregateRemoved;
        }
    }
}
