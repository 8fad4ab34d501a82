/*
 * Catalog of SDO spaces keyed by dataspace name and built lazily from dataspace files. A file
 * cache keyed by full name follows the file provider's create, change and delete events. A tree
 * refresh or an import clears both the cache and every built space, then reloads all files. Spaces
 * are built on the first Get from the matching cached file and reloaded in place when their file
 * changes. A path maps to a space name by walking up parent directories until a cached file's path
 * matches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class SdoSpaceCatalog : ISdoSpaceCatalog
    {
        private readonly ConcurrentDictionary<string, SdoSpace> _spaces = new ConcurrentDictionary<string, SdoSpace>();
        private readonly IAggregateDescriptionSource _lib;
        private readonly IFileProvider _dataspaceFileProvider;
        private readonly ConcurrentDictionary<string, FileContent> _filesCache = new ConcurrentDictionary<string, FileContent>();
        public IEnumerable<string> DataSpaceNames => _spaces.Keys;
        public static string EmptyDataSpace => Lang.SdoSpaceEmpty;

        public SdoSpaceCatalog(IAggregateDescriptionSource lib, IFileSystemWatch watch, IFileProvider dataspaceFileProvider)
        {
            _lib = lib;
            _dataspaceFileProvider = dataspaceFileProvider ?? throw new ArgumentNullException(nameof(dataspaceFileProvider));
            watch.FileTreeRefreshed += OnFileTreeRefreshed;
            watch.FilesImported += OnFileTreeRefreshed;
            _dataspaceFileProvider.FileCreated += DataspaceFileProviderOnFileCreated;
            _dataspaceFileProvider.FileChanged += DataspaceFileProviderOnFileChanged;
            _dataspaceFileProvider.FileDeleted += DataspaceFileProviderOnFileDeleted;
            ReloadFiles();
        }

        private void DataspaceFileProviderOnFileDeleted(object sender, Api.EventArgs<string> eventArgs)
        {
            // Unknown files are ignored. For a known file, the space named after it is removed and
            // disposed, so the next Get rebuilds it from another file with that name or from empty
            // content.
            if (!_filesCache.TryRemove(eventArgs.Value, out var fileContent))
                return;

            _spaces.TryRemove(DataSpaceName(fileContent), out var sdoSpace);
            sdoSpace?.Dispose();
        }

        private void DataspaceFileProviderOnFileChanged(object sender, Api.EventArgs<FileContent> eventArgs)
        {
            var fileContent = eventArgs.Value;
            _filesCache.AddOrUpdate(fileContent.FullName, fileContent, (name, old) => fileContent);
            UpdateIfDataSpaceAlreadyCreated(fileContent);
        }

        private void UpdateIfDataSpaceAlreadyCreated(FileContent fileContent)
        {
            // Only spaces already built are reloaded. An unbuilt space picks up the new content
            // from the cache on its first Get.
            if (_spaces.ContainsKey(DataSpaceName(fileContent)))
            {
                _spaces.AddOrUpdate(DataSpaceName(fileContent), CreateDataSpace,
                    (_, sdoSpace) => sdoSpace.ReloadContent(fileContent.Content));
            }
        }

        private static string DataSpaceName(FileContent fileContent)
        {
            return fileContent.FileNameWithoutExt;
        }

        private void DataspaceFileProviderOnFileCreated(object sender, Api.EventArgs<FileContent> eventArgs)
        {
            var fileContent = eventArgs.Value;
            // A created file is only cached; no space is built until it is requested.
            _filesCache.AddOrUpdate(fileContent.FullName, _ => fileContent, (name, old) => fileContent);
        }

        private void OnFileTreeRefreshed(object o, EventArgs a)
        {
            ReloadFiles();
        }

        private void ReloadFiles()
        {
            // Spaces are cleared too, because they were built from files that may no longer be
            // current.
            ClearDictionary(_spaces);
            ClearDictionary(_filesCache);

            foreach (var fileContent in _dataspaceFileProvider.LoadAll().ToList())
                _filesCache.AddOrUpdate(fileContent.FullName, fileContent, (name, old) => fileContent);
        }

        private void ClearDictionary<TKey, TValue>(ConcurrentDictionary<TKey, TValue> dictionary)
        {
            // Values is a snapshot taken before Clear, so the removed entries can still be
            // disposed afterwards.
            var toDispose = dictionary.Values;
            dictionary.Clear();
            foreach (var i in toDispose.OfType<IDisposable>())
                i.Dispose();
        }

        public bool HasDataSpace(string dataSpaceName)
        {
            return _spaces.ContainsKey(dataSpaceName);
        }

        public IDataSpace Get(string dataSpaceName)
        {
            // The empty name is checked first and is never cached: each call builds a fresh space
            // with no content. Null is rejected only after this check.
            if (string.Equals(dataSpaceName, EmptyDataSpace))
                return CreateEmptyDataSpace().DataSpace;
            if (dataSpaceName == null) throw new ArgumentNullException(nameof(dataSpaceName));
            return _spaces.GetOrAdd(dataSpaceName, CreateDataSpace).DataSpace;
        }

        public string GetDataSpaceName(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            // Example: for a/b/c.x the loop checks a/b/c.x, then a/b, then a, then stops at an
            // empty string and returns the empty dataspace. Matching is exact equality on
            // FilePath.
            while (!string.IsNullOrWhiteSpace(path))
            {
                var file = _filesCache.Values.FirstOrDefault(x => x.FilePath.Equals(path));

                if (file != null)
                {
                    return DataSpaceName(file);
                }

                path = GetParentDirectoryName(path);
            }

            return EmptyDataSpace;
        }

        private string GetParentDirectoryName(string path)
        {
            // Both slash kinds count as separators. A path with no separator yields an empty
            // string, which ends the walk.
            var index = path.LastIndexOfAny(new[] { '/', '\\' });
            return index < 0 ? "" : path.Substring(0, index);
        }

        private SdoSpace CreateEmptyDataSpace() => CreateDataSpace(EmptyDataSpace, null);

        private SdoSpace CreateDataSpace(string dataspaceName)
        {
            // The first cached file whose name without extension matches is used. If none matches,
            // the space is built from null content.
            var dataspaceFile =
                _filesCache.Values.FirstOrDefault(fc => string.Equals(DataSpaceName(fc), dataspaceName));

            return CreateDataSpace(dataspaceName, dataspaceFile?.Content);
        }

        private SdoSpace CreateDataSpace(string dataspaceName, string fileContent)
        {
            return new SdoSpace(fileContent, new AggregatesDataSource(_lib, dataspaceName), dataspaceName);
        }

        public int? GetDataSpacesCount(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;

            // The count covers files whose FilePath equals the path and whose extension is exactly
            // "dataspace", compared case-sensitively.
            return _filesCache.Values.Count(x => x.FilePath.Equals(path) && x.Extension == "dataspace");
        }
    }
}
