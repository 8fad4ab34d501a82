// Stands in for the version server's reads of a version's description, for versions kept as files. The files of
// the working folder are read-only versions: they are changed as files, not checked out, created or saved.
using System;
using System.Collections.Generic;
using System.IO;
using RentaRel.VersionServer.Exceptions;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer.Impl {
  public partial class FileSystemVersionServer {
    public bool VersionExists(VersionId a_versionId) {
      try {
        FindFile(a_versionId.Id);
        return true;
      } catch (VersionNotExistsException) {
        return false;
      }
    }

    public VersionInfo GetVersion(VersionId a_versionId) {
      var file = FindFile(a_versionId.Id);
      var version = Describe(file);
      version.ModificationDate = File.GetLastWriteTime(file);
      return version;
    }

    public VersionInfo GetVersion(VersionId a_versionId, LoadOptions a_options) {
      return GetVersion(a_versionId);
    }

    public IEnumerable<VersionInfo> GetVersions(Filter a_filter, LoadOptions a_options) {
      return GetVersions(a_filter);
    }

    public void Create(VersionInfo a_version, bool a_checkOut) {
      throw ReadOnly();
    }

    public void CheckOut(VersionId a_versionId) {
      throw ReadOnly();
    }

    public void Save(VersionId a_versionId, string a_content, string a_comment, IDictionary<string, string> a_attributes, bool a_isValid) {
      throw ReadOnly();
    }

    public void Save(VersionInfo a_version) {
      throw ReadOnly();
    }

    private static Exception ReadOnly() {
      return new NotSupportedException("The versions kept as files of a working folder are read-only.");
    }
  }
}
