/*
 * File provider over a local directory tree. It enumerates files that match a search pattern in
 * the directory and all its subdirectories, reads their text from disk, and uses each file's
 * absolute path as its storage id. Relative paths come from cutting the directory prefix off that
 * absolute path. Factory builds an instance from a root, an optional sub path and an extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Services;


namespace RentaRel.archITekt.Sdo.Core.Standalone
{
    public class StandaloneFileProvider : IFileProvider
    {
        private readonly string _directory;
        private readonly string _searchPattern;


        public StandaloneFileProvider(string directory, string searchPattern)
        {
            _searchPattern = searchPattern;
            // Made absolute so the paths EnumerateFiles returns start with exactly this string and
            // the prefix cut in BuildFileContent and FileInfo lines up.
            _directory = Path.GetFullPath(directory);
        }
        
        public IEnumerable<FileContent> LoadAll()
        {
            // Lazy: each file is read from disk only when the sequence is enumerated, and again on
            // every enumeration.
            return Directory.EnumerateFiles(_directory, _searchPattern, SearchOption.AllDirectories)
                            .Select(BuildFileContent);
        }

        public IEnumerable<IFileInfo> LoadAllInfo()
        {
            return Directory.EnumerateFiles(_directory, _searchPattern, SearchOption.AllDirectories)
                            .Select(i => new FileInfo(i, _directory));
        }

        public event EventHandler<EventArgs<FileContent>> FileChanged;
        
        public event EventHandler<EventArgs<string>> FileDeleted;

        public event EventHandler<EventArgs<FileContent>> FileCreated;

        /// <summary>
        /// storageId must be the full path string this provider hands out; any other type throws
        /// InvalidCastException.
        /// </summary>
        public string LoadContent(object storageId)
        {
            return File.ReadAllText((string) storageId);
        }

        


        public FileContent Load(object storageId)
        {
            return BuildFileContent((string)storageId);
        }

        public IFileInfo LoadInfo(object storageId)
        {
            return new FileInfo((string)storageId, _directory);
        }

        private sealed class FileInfo : IFileInfo
        {
            private readonly string _fullPath;
            private readonly string _basePath;

            public FileInfo(string fullPath, string basePath)
            {
                _fullPath = fullPath;
                _basePath = basePath;
            }

            /// <summary>
            /// Example: base "C:\data" and file "C:\data\sub\a.sdo" give Path "\sub\a.sdo", keeping
            /// the leading separator.
            /// </summary>
            public string Path => _fullPath.Substring(_basePath.Length);
            public string Name => System.IO.Path.GetFileNameWithoutExtension(_fullPath);
            public string Type => System.IO.Path.GetExtension(_fullPath)?.TrimStart('.');
            public object StorageId => _fullPath;
            public string CreatorId => null;
            public string ModifierId => null;
        }

        /// <summary>
        /// FilePath uses the same prefix cut as FileInfo.Path, and the extension is stored without
        /// its dot.
        /// </summary>
        private FileContent BuildFileContent(string fullPath)
        {
            return new FileContent
            {
                Content             = File.ReadAllText(fullPath),
                Extension           = Path.GetExtension(fullPath).TrimStart('.'),
                FileNameWithoutExt  = Path.GetFileNameWithoutExtension(fullPath),
                FilePath            = fullPath.Substring(_directory.Length),
                StorageId           = fullPath,
                VersionStorageInfo  = SdoVersionStorageInfo.FromLocalDisk(_directory, fullPath.Substring(_directory.Length))
            };
        }

        public static IFileProvider Factory(string rootPath, string extension, string subPath)
        {
            // A null extension gives the pattern "*.*"; an empty or "/" subPath means the root
            // itself.
            return new StandaloneFileProvider(NormalizePath(), "*."+(extension ?? "*"));

            string NormalizePath()
            {
                if (string.IsNullOrEmpty(subPath) || subPath == "/")
                {
                    return rootPath;
                }
                return Path.Combine(rootPath, subPath);
            }
        }
    }
}
