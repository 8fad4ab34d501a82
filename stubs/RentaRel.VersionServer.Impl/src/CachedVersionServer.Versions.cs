// Stands in for the cached version server's reads of a version's description and its changes, handed to the
// version server it caches.
using System.Collections.Generic;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer.Impl {
  public partial class CachedVersionServer {
    public bool VersionExists(VersionId a_versionId) {
      return m_versionServer.VersionExists(a_versionId);
    }

    public object GetValidContent(VersionId a_versionId) {
      return GetValidContent<string>(a_versionId);
    }

    public VersionInfo GetVersion(VersionId a_versionId) {
      return m_versionServer.GetVersion(a_versionId);
    }

    public VersionInfo GetVersion(VersionId a_versionId, LoadOptions a_options) {
      return m_versionServer.GetVersion(a_versionId, a_options);
    }

    public IEnumerable<VersionInfo> GetVersions(Filter a_filter, LoadOptions a_options) {
      return GetVersions(a_filter);
    }

    public void Create(VersionInfo a_version, bool a_checkOut) {
      m_versionServer.Create(a_version, a_checkOut);
    }

    public void CheckOut(VersionId a_versionId) {
      m_versionServer.CheckOut(a_versionId);
    }

    public void Save(VersionId a_versionId, string a_content, string a_comment, IDictionary<string, string> a_attributes, bool a_isValid) {
      m_versionServer.Save(a_versionId, a_content, a_comment, a_attributes, a_isValid);
    }

    public void Save(VersionInfo a_version) {
      m_versionServer.Save(a_version);
    }
  }
}
