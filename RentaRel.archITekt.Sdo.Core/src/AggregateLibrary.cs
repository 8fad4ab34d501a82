/*
 * Keeps an in-memory index of aggregate descriptions parsed from definition files, keyed both by
 * file and by aggregate global id, and raises events as files change. The constructor hooks
 * file-provider change and delete events and the watcher's refresh and import events. The first
 * full load is a task that only StartProcessing starts. Every read and change of the two
 * dictionaries happens under _lock, and events are raised while that lock is held. A changed file
 * is compared with its previous definition, so subscribers hear which aggregates were removed and
 * which were added or are still present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.MetaReading;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core
{
    public class AggregateLibrary : IFileBasedAggregateDescriptionSource
    {
        /// <summary>
        /// Guards both dictionaries; the refresh, the file events and the read methods all take it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Maps a file key to its last parsed definition; files that fail to parse never appear
        /// here.
        /// </summary>
        private readonly Dictionary<string, SdoAggregateDefinition> _byFileLookup =
            new Dictionary<string, SdoAggregateDefinition>();
        /// <summary>
        /// When two files share an aggregate id, the file added last wins, and removing either file
        /// drops the id.
        /// </summary>
        private readonly Dictionary<AggregateGlobalId, AggregateDescription> _byNameLookup =
            new Dictionary<AggregateGlobalId, AggregateDescription>();

        private readonly IFileProvider _files;
        /// <summary>
        /// Created unstarted, so nothing loads until StartProcessing; ReadAllAsync awaits it and
        /// RegisterOnReady continues it.
        /// </summary>
        private readonly Task _whenReady;
        
        public AggregateLibrary(IFileProvider files, IFileSystemWatch watch)
        {
            _files = files;

            _files.FileChanged += OnFileChanged;
            _files.FileDeleted += OnFileDeleted;

            watch.FileTreeRefreshed += OnFileTreeRefreshed;
            watch.FilesImported += OnFileTreeRefreshed;

            _whenReady = new Task(() => RefreshFileTree());
        }

        /// <summary>
        /// Only adds or overwrites entries; it removes nothing and raises no events.
        /// </summary>
        private void RefreshFileTree()
        {
            lock (_lock)
            {
                foreach (var fileContent in _files.LoadAll())
                {
                    var definition = ReadFileOrNull(fileContent);
                    if (definition != null)
                        AddToLookup(definition);
                }
            }
        }

        private void OnFileTreeRefreshed(object sender, EventArgs e) => RefreshFileTree();

        public void StartProcessing()
        {
            // The status check makes a second call harmless, since starting a task twice throws.
            if (_whenReady.Status == TaskStatus.Created)
                _whenReady.Start();
        }

        private void OnFileDeleted(object source, EventArgs<string> e)
        {
            lock (_lock)
                OnFileRemovedInternal(e.Value);
        }

        private void OnFileRemovedInternal(string fileName)
        {
            var existing = _byFileLookup.GetIfPresent(fileName);
            if (existing == null)
                return;

            // Entries are dropped before the events fire, so handlers that query the library no
            // longer see this file's aggregates.
            RemoveFromLookup(fileName);
            var handler = AggregateRemoved;
            if (handler != null)
                foreach (var item in existing.Aggregates)
                    handler(this, new EventArgs<AggregateDescription>(item));
            
            FileRemoved?.Invoke(this, new EventArgs<SdoAggregateDefinition>(existing));
        }

        private void OnFileChanged(object source, EventArgs<FileContent> e)
        {
            lock (_lock)
                OnFileChangedInternal(e.Value);
        }
        
        private void OnFileChangedInternal(FileContent value)
        {
            var existing = _byFileLookup.GetIfPresent(value.FullName);
            var currentValue = ReadFileOrNull(value);

            // A known file that no longer parses is handled as a deletion; if the file was never
            // known either, nothing is added and the method returns further down without events.
            if (currentValue == null && existing != null)
            {
                OnFileRemovedInternal(value.FullName);
                return;
            }

            // Old entries go before new ones are added, so ids dropped from the file also leave
            // the name lookup.
            if (existing != null)
                RemoveFromLookup(existing.FileName);
            
            if (currentValue != null)
                AddToLookup(currentValue);

            if (currentValue == null)
                return;

            // Example: old ids {A, B} and new {B, C} give Added C, Changed B and Removed A; a file
            // seen for the first time has only Added.
            var changeInfo = DescribeFileChange(
                oldOnes: existing?.Aggregates ?? Array.Empty<AggregateDescription>(),
                newOnes: currentValue.Aggregates);

            var removeHandler = AggregateRemoved;
            if (removeHandler != null)
                foreach (var item in changeInfo.Removed)
                    removeHandler(this, new EventArgs<AggregateDescription>(item));

            // Changed holds every id present before and after, whether or not its content differs.
            var changedHandler = AggregateChanged;
            if (changedHandler != null)
                foreach (var item in changeInfo.Added.Concat(changeInfo.Changed))
                    changedHandler(this, new EventArgs<AggregateDescription>(item));

            // A moved output path is reported as removal of the old definition before the change
            // of the new one.
            if (existing != null && existing.OutputPath != currentValue.OutputPath)
                FileRemoved?.Invoke(this, new EventArgs<SdoAggregateDefinition>(existing));
            
            FileChanged?.Invoke(this, new EventArgs<SdoAggregateDefinition>(currentValue));
        }

        private void AddToLookup(SdoAggregateDefinition file)
        {
            foreach (var aggregate in file.Aggregates)
                _byNameLookup[aggregate.GlobalUniqueId] = aggregate;

            _byFileLookup[file.FileName] = file;
        }

        private void RemoveFromLookup(string fullPath)
        {
            var file = _byFileLookup.GetIfPresent(fullPath);
            if (file == null)
                return;
            _byFileLookup.Remove(fullPath);
            foreach (var aggregate in file.Aggregates)
                _byNameLookup.Remove(aggregate.GlobalUniqueId);
        }

        public event EventHandler<EventArgs<AggregateDescription>> AggregateChanged;

        public event EventHandler<EventArgs<AggregateDescription>> AggregateRemoved;

        public event EventHandler<EventArgs<SdoAggregateDefinition>> FileChanged;

        public event EventHandler<EventArgs<SdoAggregateDefinition>> FileRemoved;

        private static SdoAggregateDefinition ReadFileOrNull(FileContent value)
        {
            if (string.IsNullOrWhiteSpace(value.Content))
                return null;

            var content = MetaReader.LoadFromSdo(value.Content);
            if (content == null)
                return null;

            // Rejects a file with two or more aggregates whose Name is null; one unnamed
            // aggregate, alone or among named ones, is accepted.
            if (content.Aggregates.Count > 1)
            {
                var anonymousCount = content.Aggregates.Count(i => i.Name == null);
                if (anonymousCount > 1)
                    return null;
            }

            // The definition is given a function of its owner that builds the descriptions,
            // carrying the file's type and preview flag.
            return new SdoAggregateDefinition(
                content.DataSpace, 
                value.StorageId, 
                value.VersionStorageInfo, 
                content.OutputPath, 
                content.InputDataPath,
                owner => content.Aggregates.Select(i => AggregateConverters.ToAggregateDescription(i, content.Type, owner, content.Preview)));
        }

        /// <summary>
        /// The action runs once the load ends, even if it threw; if the load is already over, it
        /// runs at once on the calling thread.
        /// </summary>
        public void RegisterOnReady(Action action) => _whenReady.ContinueWith(
            _ => action(), TaskContinuationOptions.ExecuteSynchronously);

        public IEnumerable<AggregateDescription> ReadAll()
        {
            // Copies the values inside the lock, so callers can enumerate while files keep
            // changing.
            lock (_lock)
                return _byNameLookup.Values.ToList();
        }

        public AggregateDescription ReadOrNull(AggregateGlobalId id)
        {
            lock (_lock)
                return _byNameLookup.GetIfPresent(id);
        }

        public async Task<IEnumerable<AggregateDescription>> ReadAllAsync()
        {
            // This task only runs once StartProcessing has started it.
            if (!_whenReady.IsCompleted)
                await _whenReady;
            
            return ReadAll();
        }

        private static ChangeInfo DescribeFileChange(
            IReadOnlyCollection<AggregateDescription> oldOnes,
            IReadOnlyCollection<AggregateDescription> newOnes)
        {
            var oldLookup = oldOnes.Select(i => i.GlobalUniqueId).ToHashSet();
            var newLookup = newOnes.Select(i => i.GlobalUniqueId).ToHashSet();
            return new ChangeInfo
            {
                Added = newOnes.Where(i => !oldLookup.Contains(i.GlobalUniqueId)).ToList(),
                Changed = newOnes.Where(i => oldLookup.Contains(i.GlobalUniqueId)).ToList(),
                Removed = oldOnes.Where(i => !newLookup.Contains(i.GlobalUniqueId)).ToList()
            };
        }

        public void Dispose()
        {
            _files.FileChanged -= OnFileChanged;
            _files.FileDeleted -= OnFileDeleted;
        }

        private class ChangeInfo
        {
            public IReadOnlyCollection<AggregateDescription> Added { get; set; }
            public IReadOnlyCollection<AggregateDescription> Changed { get; set; }
            public IReadOnlyCollection<AggregateDescription> Removed { get; set; }
        }
    }
}
