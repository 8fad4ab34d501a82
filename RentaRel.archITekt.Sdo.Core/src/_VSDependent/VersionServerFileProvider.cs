/*
 * Presents the version server files of one type, optionally under one path, as FileContent
 * objects, and turns version server events into FileCreated, FileChanged and FileDeleted events.
 * The constructor subscribes the handlers and builds the filter that LoadAll and LoadAllInfo use,
 * while the handlers test single versions with IsMatching. Renames and check-out undos each span
 * two events: the first stores the old version or full name in a dictionary keyed by version guid,
 * and the second reads it. Most version server calls run inside a
 * SimpleDataContextManager.ContinueScoped scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Events;
using RentaRel.VersionServer.Integration;
using RentaRel.VersionServer.Query.Filtering;
using VTS2.Core.Utils;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core._VSDependent
{
    public class VersionServerFileProvider : IFileProvider
    {
        private readonly IVersionServerBrowser _browser;
        private readonly IVersionServerContent _content;
        private readonly string _extension;
        private readonly string _subPath;
        private readonly Filter _vsFilter;
        /// <summary>
        /// Keyed by version guid; OnUndoing writes to it and OnUndone reads from it.
        /// </summary>
        private readonly Dictionary<Guid, string> _undoInProgress = new Dictionary<Guid, string>();
        /// <summary>
        /// Holds the old version info for a pending rename: OnVersionSaving adds it when the full
        /// path changes, and OnVersionSaved removes it before raising the delete and change pair.
        /// </summary>
        private readonly Dictionary<Guid, VersionInfo> _renames = new Dictionary<Guid, VersionInfo>();

        public VersionServerFileProvider(
            IVersionServerBrowser browser,
            IVersionServerContent content,
            IVersionServerEvents events,
            IVersionServerContextManager context,
            string extension,
            string subPath = null)
        {
            _browser = browser;
            _content = content;
            // Normalised so that the filter and IsMatching both compare against a bare lowercase
            // type; for example ".XML" becomes "xml".
            _extension = extension.TrimStart('.').ToLower();
            _subPath = subPath;

            events.ContentSaved += OnContentSaved;
            events.VersionDeleting += OnVersionDeleting;
            events.VersionSaving += OnVersionSaving;
            events.VersionSaved += OnVersionSaved;
            events.VersionCreated += OnVersionCreated;
            events.CheckOutUndoing += OnUndoing;
            events.CheckOutUndone += OnUndone;

            // Lists versions of the type that are not deleted and are valid, and that are either
            // not new or checked out in the current context.
            _vsFilter = new TypeFilter(_extension)
                        & new DeletedFilter(false)
                        & new IsValidFilter(true)
                        & (IsNewFilter.No | new CheckedOutFilter(context.GetCurrent()));
            if (!string.IsNullOrEmpty(_subPath))
            {
                // Narrows the listing to the subpath; IsMatching applies the same subpath to
                // single events as a prefix test on FullPath.
                _vsFilter &= new PathFilter(_subPath, true);
            }
        }

        /// <summary>
        /// The full name is kept before the undo runs so that a path is still at hand if the version
        /// no longer exists once the undo is done.
        /// </summary>
        private void OnUndoing(object sender, VersionServerEventArgsCollection<VersionIdEventArgs> e)
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                // Where is lazy, so the lookups happen as the foreach enumerates, which is still
                // inside the scope.
                var versions = e.Select(i => _browser.GetVersion(i.VersionId)).Where(IsMatching);
                foreach (var version in versions)
                {
                    _undoInProgress[(Guid)version.Id] = version.FullName;
                }
            }
        }

        private void OnUndone(object sender, VersionServerEventArgsCollection<VersionIdEventArgs> e)
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                foreach (var versionIdEventArgs in e)
                {
                    // A null result means the version no longer exists after the undo, and that
                    // case is reported below as a deletion; a surviving matching version is
                    // reported as a change with its current valid content.
                    var version = TryGetVersion((Guid)versionIdEventArgs.VersionId);
                    if (version != null && IsMatching(version))
                    {
                        FileChanged?.Invoke(this,
                            new EventArgs<FileContent>(ReadContent(version,
                                (string)_content.GetValidContent(versionIdEventArgs.VersionId))));
                    }
                    else if (version == null && _undoInProgress.ContainsKey((Guid)versionIdEventArgs.VersionId))
                    {
                        // The full name stored before the undo names the deleted file.
                        FileDeleted?.Invoke(this, new EventArgs<string>(_undoInProgress[(Guid)versionIdEventArgs.VersionId]));
                    }
                }
            }
        }

        /// <summary>
        /// Only VersionNotExistsException becomes null; any other exception from GetVersion passes
        /// up to the event handler.
        /// </summary>
        private VersionInfo TryGetVersion(Guid id)
        {
            try
            {
                return _browser.GetVersion((VersionId)id);
            }
            catch (RentaRel.VersionServer.Exceptions.VersionNotExistsException)
            {
                return null;
            }
        }

        private void OnVersionSaving(object sender, VersionInfoEventArgs e)
        {
            if (!IsMatching(e.VersionInfo))
            {
                return;
            }
            VersionInfo old;
            using (SimpleDataContextManager.ContinueScoped())
            {
                // The stored version still has its path from before this save, so comparing it
                // with the incoming info detects a rename or move.
                old = _browser.GetVersion(e.VersionInfo.Id);
            }

            if (old.FullPath != e.VersionInfo.FullPath)
            {
                // Dictionary.Add throws if an entry for this guid is still pending.
                _renames.Add((Guid)old.Id, old);
            }
        }

        private void OnVersionSaved(object sender, VersionInfoEventArgs e)
        {
            if (!IsMatching(e.VersionInfo))
            {
                return;
            }
            // With no entry, the save did not change the full path and no event is raised here;
            // content changes arrive through OnContentSaved.
            var old = _renames.GetIfPresent((Guid)e.VersionInfo.Id);
            if (old == null)
            {
                return;
            }
            _renames.Remove((Guid)e.VersionInfo.Id);
            using (SimpleDataContextManager.ContinueScoped())
            {
                // A rename is reported as a deletion of the old full name, followed by a change
                // that carries the new path and the current valid content under the same storage
                // guid.
                FileDeleted?.Invoke(this, new EventArgs<string>(old.FullName));
                FileChanged?.Invoke(this, new EventArgs<FileContent>(ReadContent(e.VersionInfo, (string)_content.GetValidContent(e.VersionInfo.Id))));
            }
        }

        private void OnVersionDeleting(object sender, VersionServerEventArgsCollection<VersionIdEventArgs> args)
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                foreach (var id in args)
                {
                    var version = _browser.GetVersion(id.VersionId);
                    if (IsMatching(version))
                    {
                        FileDeleted?.Invoke(this, new EventArgs<string>(version.FullName));
                    }
                }
            }
        }

        private void OnVersionCreated(object sender, VersionInfoEventArgs args)
        {
            var version = args.VersionInfo;
            if (IsMatching(version))
            {
                using (SimpleDataContextManager.ContinueScoped())
                {
                    // A new version is reported with empty content, so its ContentHash is the hash
                    // of the empty string.
                    FileCreated?.Invoke(this, new EventArgs<FileContent>(ReadContent(version, "")));
                }
            }
        }

        private void OnContentSaved(object s, ContentSaveEventArgs e)
        {
            // The content comes from the event arguments, not from a second read of the version
            // server.
            var version = _browser.GetVersion(e.VersionId);
            if (IsMatching(version))
            {
                using (SimpleDataContextManager.ContinueScoped())
                {
                    FileChanged?.Invoke(this, new EventArgs<FileContent>(ReadContent(version, (string)e.Content)));
                }
            }
        }

        public IEnumerable<FileContent> LoadAll()
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                // ToList runs the query while the scope is still open; returning the lazy Select
                // would run the content reads after the scope had been disposed.
                return _browser.GetVersions(_vsFilter, LoadOptions.WithContent)
                    .Select(vi => ReadContent(vi, (string)_content.GetValidContent(vi.Id)))
                    .ToList();
            }
        }

        private bool IsMatching(VersionInfo info)
        {
            // Used for single events instead of _vsFilter. It tests only the subpath prefix on
            // FullPath and an exact, case-sensitive match of Type against the lowercase extension.
            // It does not check the deleted, valid or checked-out conditions.
            return (_subPath == null || info.FullPath.StartsWith(_subPath)) && info.Type == _extension;
        }

        /// <summary>
        /// Builds the result from the version's path, name and type plus the given content;
        /// VersionStorageInfo carries the full name, the modification date and a hash of that
        /// content.
        /// </summary>
        private static FileContent ReadContent(VersionInfo version, string content)
        {
            return new FileContent
            {
                FilePath = version.Path,
                Extension = version.Type,
                FileNameWithoutExt = version.Name,
                Content = content,
                // Files are keyed by the version's guid, as the saver and the designer read them.
                StorageId = (Guid)version.Id,
                VersionStorageInfo = new SdoVersionStorageInfo(String.Empty, version.FullName) { ContentHash = Md5StringContent(content), ModifyDate = version.ModificationDate }
            };
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string with MD5 and keeps the first hex digit of each of
        /// the 16 hash bytes, giving 16 lowercase hex characters; for example, byte 0xA3
        /// contributes 'a'. A null string throws in GetBytes.
        /// </summary>
        public static string Md5StringContent(string data)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                // byte array representation of that string
                var encodedPassword = new UTF8Encoding().GetBytes(data);

                // need MD5 to calculate the hash
                var hash = md5.ComputeHash(encodedPassword);
                return new string(hash.Select(b => b.ToString("x2")[0]).ToArray());
            }
        }

        public event EventHandler<EventArgs<FileContent>> FileChanged;

        public event EventHandler<EventArgs<string>> FileDeleted;

        public event EventHandler<EventArgs<FileContent>> FileCreated;

        /// <summary>
        /// storageId must be a boxed Guid; any other value fails the unboxing cast.
        /// </summary>
        public string LoadContent(object storageId)
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                return (string)_content.GetValidContent((VersionId)(Guid)storageId);
            }
        }

        public FileContent Load(object storageId)
        {
            // Checked explicitly because unboxing null to Guid would throw NullReferenceException
            // instead.
            if (storageId == null) throw new ArgumentNullException(nameof(storageId));
            using (SimpleDataContextManager.ContinueScoped())
            {
                var info = _browser.GetVersion((VersionId)(Guid)storageId);
                var content = _content.GetValidContent((VersionId)(Guid)storageId);
                return ReadContent(info, (string)content);
            }
        }

        public IFileInfo LoadInfo(object storageId)
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                // There is no IsMatching check here, so any version id is wrapped.
                return new VersionServerFileInfo(_browser.GetVersion((VersionId)(Guid)storageId));
            }
        }
        public IEnumerable<IFileInfo> LoadAllInfo()
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                // Unlike LoadAll, this requests versions without LoadOptions.WithContent and reads
                // no content.
                return _browser.GetVersions(_vsFilter).Select(x => new VersionServerFileInfo(x)).ToList();
            }
        }

        public static IFileProvider Factory(string extension, string subPath)
        {
            // Resolves the four version server services from ObjectBuilder, so callers supply only
            // the extension and the optional subpath.
            return new VersionServerFileProvider(
                ObjectBuilder.GetInstance<IVersionServerBrowser>(),
                ObjectBuilder.GetInstance<IVersionServerContent>(),
                ObjectBuilder.GetInstance<IVersionServerEvents>(),
                ObjectBuilder.GetInstance<IVersionServerContextManager>(),
                extension,
                subPath);
        }
    }
}
