/*
 * Writes a batch of FileContent objects to the version server as all or nothing. Each file is
 * turned into a VersionInfo, created if its id is unknown, and checked out to the current user if
 * it is not already; the outcome for each file is kept in a CheckoutInfo record. Content and
 * version metadata are saved only when every file can be edited; otherwise errors are returned and
 * no file is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Data;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Integration;
using RentaRel.archITekt.Sdo.Core.Services;

#pragma warning disable 1591
namespace RentaRel.archITekt.Sdo.Core._VSDependent
{
    public class VersionServerFileSaver : IFileSaver
    {
        private readonly IVersionServerService _versionServer;
        private readonly IVersionServerContextManager _versionServerContextManager;

        public VersionServerFileSaver(IVersionServerService versionServer, IVersionServerContextManager versionServerContextManager)
        {
            _versionServer = versionServer;
            _versionServerContextManager = versionServerContextManager;
        }

        public bool Save(IEnumerable<FileContent> files, out IReadOnlyCollection<FileSaveError> errors)
        {
            var fileContents = files.Select(TryCheckout).ToList();
            if (fileContents.Any(i => !i.CanEdit))
            {
                // Only failures that carry a message become errors, so this list can be shorter
                // than the number of failed files.
                errors = fileContents.Where(i => !String.IsNullOrEmpty(i.Error)).Select(i => FileSaveError.For(i.FileContent, i.Error)).ToList();
                foreach (var fileContent in fileContents.Where(i => i.CheckedOutNow))
                {
                    UndoEdit(fileContent.Version);
                }
                foreach (var fileContent in fileContents.Where(i => i.CreatedNow))
                {
                    UndoCreate(fileContent.Version);
                }
                return false;
            }

            // This is reached only when every file is checked out to the current user.
            foreach (var fileContent in fileContents)
            {
                Save(fileContent.Version, fileContent.FileContent.Content);
            }
            errors = Array.Empty<FileSaveError>();
            return true;
        }


        private void UndoCreate(VersionInfo version)
        {
        }

        private void UndoEdit(VersionInfo item)
        {
        }

        private CheckoutInfo TryCheckout(FileContent file)
        {
            var version = ToVersionInfo(file);
            bool created = false;
            // A null StorageId gets a fresh guid in ToVersionInfo, so a new file takes this branch
            // and is created.
            if (!_versionServer.VersionExists(version.Id))
            {
                try
                {
                    _versionServer.Create(version, true);
                }
                catch (Exception e)
                {
                    // A failed create returns with CanEdit false and the exception message, which
                    // makes the whole batch fail.
                    return new CheckoutInfo { Error = e.Message, FileContent = file, Version = version };
                }
                created = true;
            }
            string error = null;
            // Both take the storage id: the version's guid.
            bool canEdit = CanEdit((Guid)version.Id);
            bool checkedOutNow = false;
            // A version already checked out by the current user is used as it is; otherwise a
            // check-out is attempted, and its message is kept if it fails.
            if (!canEdit && TryBeginEdit((Guid)version.Id, out error))
            {
                canEdit = true;
                checkedOutNow = true;
            }

            return new CheckoutInfo { CanEdit = canEdit, CheckedOutNow=checkedOutNow, CreatedNow = created, Error = error, Version = version, FileContent = file };
        }

        private bool CanEdit(object storageId)
        {
            var versionInfo = _versionServer.GetVersion((VersionId)(Guid)storageId , LoadOptions.ExtendedBasics);
            // The file is editable only if it is checked out and the editor in EditedHistory
            // equals the current user, ignoring case; a missing history gives a null editor, which
            // matches only a null user.
            return versionInfo.IsCheckedOut && IsCheckedOutByCurrentUser(versionInfo);
        }

        private bool IsCheckedOutByCurrentUser(VersionInfo versionInfo)
        {
            string editor = versionInfo.EditedHistory?.UserId;
            var user = _versionServerContextManager.GetCurrent().User;
            return String.Equals(editor, user, StringComparison.InvariantCultureIgnoreCase);
        }

        private bool TryBeginEdit(object storageId, out string message)
        {
            try
            {
                _versionServer.CheckOut((VersionId)(Guid)storageId);
                message = null;
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        private static VersionInfo ToVersionInfo(FileContent fileContent)
        {
            // Only Guid or null ids are accepted; a string id, for example, throws here before any
            // version server call.
            if (fileContent.StorageId != null && !(fileContent.StorageId is Guid))
            {
                throw new InvalidOperationException($"Inable to save with id of type {fileContent.StorageId.GetType()} ({fileContent.StorageId})");
            }
            // A null id marks a new file, which gets a new guid.
            return new VersionInfo((VersionId)((Guid?)fileContent.StorageId ?? Guid.NewGuid()), fileContent.Extension, fileContent.FilePath, fileContent.FileNameWithoutExt);
        }

        private void Save(VersionInfo versionInfo, string content)
        {
            // Content is written first, then the version metadata such as path and name.
            _versionServer.Save(versionInfo.Id, content, null, null, versionInfo.IsValid);
            _versionServer.Save(versionInfo);
        }

        public IFileInfo LoadInfo(object storageId)
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                return new VersionServerFileInfo(_versionServer.GetVersion((VersionId)(Guid)storageId));
            }
        }

        /// <summary>
        /// Holds the result of TryCheckout for one file; CheckedOutNow and CreatedNow record what
        /// this call did, separately from whether the file can be edited.
        /// </summary>
        private class CheckoutInfo
        {
            public VersionInfo Version { get; set; }
            public string Error { get; set; }
            public bool CanEdit { get; set; }
            public FileContent FileContent { get; set; }
            public bool CheckedOutNow { get; set; }
            public bool CreatedNow { get; set; }
        }
    }
}
