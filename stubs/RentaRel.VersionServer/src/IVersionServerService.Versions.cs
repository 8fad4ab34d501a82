// Stands in for the version server's members that read a version's description and check out, create and save
// versions (RentaRel.VersionServer.IVersionServerService, IVersionServerBrowser, IVersionServerContent).
using System.Collections.Generic;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer {
  public partial interface IVersionServerService {
    bool VersionExists(VersionId a_versionId);

    /// <exception cref="Exceptions.VersionNotExistsException">No such version.</exception>
    VersionInfo GetVersion(VersionId a_versionId);

    /// <exception cref="Exceptions.VersionNotExistsException">No such version.</exception>
    VersionInfo GetVersion(VersionId a_versionId, LoadOptions a_options);

    /// <summary>
    /// Creates a new version with empty content, checked out to the current user when <paramref name="a_checkOut"/>.
    /// </summary>
    void Create(VersionInfo a_version, bool a_checkOut);

    /// <summary>
    /// Checks a version out to the current user; it fails when another user holds it.
    /// </summary>
    void CheckOut(VersionId a_versionId);

    /// <summary>
    /// Saves the content of a version checked out to the current user.
    /// </summary>
    void Save(VersionId a_versionId, string a_content, string a_comment, IDictionary<string, string> a_attributes, bool a_isValid);

    /// <summary>
    /// Saves the name, type and folder of a version checked out to the current user.
    /// </summary>
    void Save(VersionInfo a_version);
  }

  public partial interface IVersionServerBrowser {
    /// <exception cref="Exceptions.VersionNotExistsException">No such version.</exception>
    VersionInfo GetVersion(VersionId a_versionId);

    IEnumerable<VersionInfo> GetVersions(Filter a_filter, LoadOptions a_options);
  }

  public partial interface IVersionServerContent {
    object GetValidContent(VersionId a_versionId);
  }
}
