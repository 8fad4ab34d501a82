// Stands in for RentaRel.VersionServer.IVersionServerBrowser, the version server's query service.
using System;
using System.Collections.Generic;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer {
  /// <summary>
  /// Finds stored versions.
  /// </summary>
  public partial interface IVersionServerBrowser {
    /// <summary>
    /// Gets the versions the filter matches.
    /// </summary>
    IEnumerable<VersionInfo> GetVersions(Filter a_filter);

    /// <summary>
    /// Gets the path of the version in the version server's tree.
    /// </summary>
    string GetVersionFullPath(Guid a_versionId);
  }
}
