// Stands in for the cached version server: keeps what it read from the version server until the working
// folder changes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer.Impl {
  /// <summary>
  /// Caches the versions and contents of a <see cref="FileSystemVersionServer"/>.
  /// </summary>
  public partial class CachedVersionServer : IVersionServerService, IVersionServerBrowser, IVersionServerContent {
    private readonly FileSystemVersionServer m_versionServer;
    private readonly ConcurrentDictionary<Tuple<Guid, Type>, object> m_contents = new ConcurrentDictionary<Tuple<Guid, Type>, object>();
    private volatile List<VersionInfo> m_versions;

    /// <summary>
    /// Initializes a new instance of the <see cref="CachedVersionServer"/> class.
    /// </summary>
    public CachedVersionServer(FileSystemVersionServer a_versionServer) {
      m_versionServer = a_versionServer;
      m_versionServer.Changed += (a_sender, a_args) => {
        m_versions = null;
        m_contents.Clear();
      };
    }

    /// <inheritdoc />
    public T GetValidContent<T>(VersionId a_versionId) {
      return (T)m_contents.GetOrAdd(Tuple.Create(a_versionId.Id, typeof(T)), a_key => m_versionServer.GetValidContent<T>(a_versionId));
    }

    /// <inheritdoc />
    public T GetValidContent<T>(Guid a_versionId) {
      return GetValidContent<T>(new VersionId(a_versionId));
    }

    /// <inheritdoc />
    public string GetVersionFullPath(Guid a_versionId) {
      return m_versionServer.GetVersionFullPath(a_versionId);
    }

    /// <inheritdoc />
    public IEnumerable<VersionInfo> GetVersions(Filter a_filter) {
      var versions = m_versions ?? (m_versions = m_versionServer.GetVersions(new AnyFilter()).ToList());
      return versions.Where(a_filter.IsMatch).ToList();
    }

    private sealed class AnyFilter : Filter {
      public override bool IsMatch(VersionInfo a_version) {
        return true;
      }
    }
  }
}
