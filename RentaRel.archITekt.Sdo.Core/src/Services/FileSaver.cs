/*
 * Saving helpers around IFileSaver. The extension overloads adapt the collection-based Save to a
 * single file or to plain message strings, FileSaveError pairs a failed file with its message, and
 * PathPrefixedFileSaver is a decorator that moves every file under a base path before handing it
 * to another saver.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.Services
{
    public static class FileSaverExtensions
    {
        public static bool Save(this IFileSaver saver, FileContent fileContent, out FileSaveError error)
        {
            var success = saver.Save(new[] {fileContent}, out var errors);
            // Only the first error is kept; with no errors it is null.
            error = errors.FirstOrDefault();
            return success;
        }

        public static bool Save(this IFileSaver saver, IEnumerable<FileContent> fileContent,
                                out IReadOnlyCollection<string> errors)
        {
            var success = saver.Save(fileContent, out var saveErrors);
            // Each error becomes "FullName: Message".
            errors = saveErrors.Select(i => i.FileContent.FullName + ": " + i.Message).ToList();
            return success;
        }
    }
    public class FileSaveError
    {
        public FileContent FileContent { get; }
        public string Message { get; }

        private FileSaveError(FileContent fileContent, string message)
        {
            FileContent = fileContent;
            Message = message;
        }

        public static FileSaveError For(FileContent content, string message)
        {
            return new FileSaveError(content, message);
        }
    }

    public class PathPrefixedFileSaver : IFileSaver
    {
        private readonly string _path;
        private readonly IFileSaver _innerSaver;

        public PathPrefixedFileSaver(string path,
                                     IFileSaver innerSaver)
        {
            _path = path;
            _innerSaver = innerSaver;
        }

        public bool Save(IEnumerable<FileContent> files, out IReadOnlyCollection<FileSaveError> errors)
        {
            // Copies are made lazily as the inner saver enumerates, and the caller's FileContent
            // objects are never modified.
            return _innerSaver.Save(files.Select(GetWithPrefixedPath), out errors);
        }

        /// <summary>
        /// Sets FilePath to Path.Combine(_path, FilePath) with backslashes turned into slashes,
        /// e.g. "out" and "sub\dir" give "out/sub/dir"; as with Path.Combine, a rooted FilePath
        /// replaces _path.
        /// </summary>
        private FileContent GetWithPrefixedPath(FileContent fileContent)
        {
            return new FileContent
            {
                StorageId           = fileContent.StorageId,
                VersionStorageInfo  = fileContent.VersionStorageInfo,
                Content             = fileContent.Content,
                Extension           = fileContent.Extension,
                FileNameWithoutExt  = fileContent.FileNameWithoutExt,
                FilePath            = Path.Combine(_path, fileContent.FilePath).Replace('\\', '/')
            };
        }
    }
}
