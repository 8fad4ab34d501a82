// Stands in for RentaRel.VersionServer.IVersionServerService, the version server's content service.
using System;

namespace RentaRel.VersionServer {
  /// <summary>
  /// Reads the valid content of stored versions.
  /// </summary>
  public partial interface IVersionServerService {
    /// <summary>
    /// Gets the valid content of a version.
    /// </summary>
    /// <exception cref="Exceptions.VersionNotExistsException">No such version.</exception>
    T GetValidContent<T>(VersionId a_versionId);

    /// <summary>
    /// Gets the full path of a version.
    /// </summary>
    /// <exception cref="Exceptions.VersionNotExistsException">No such version.</exception>
    string GetVersionFullPath(Guid a_versionId);
  }
}
