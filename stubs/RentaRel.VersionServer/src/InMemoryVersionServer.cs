// Stands in for the version server itself: a plain in-memory store of versioned definitions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RentaRel.VersionServer.Exceptions;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer {
  /// <summary>
  /// Keeps the valid content and the description of each version in memory.
  /// </summary>
  public partial class InMemoryVersionServer : IVersionServerService, IVersionServerBrowser, IVersionServerContent {
    private readonly ConcurrentDictionary<Guid, Tuple<VersionInfo, object>> m_versions = new ConcurrentDictionary<Guid, Tuple<VersionInfo, object>>();

    /// <summary>
    /// Stores (or replaces) a version and its valid content.
    /// </summary>
    public void Save(VersionInfo a_version, object a_content) {
      m_versions[a_version.Id.Id] = Tuple.Create(a_version, a_content);
    }

    /// <inheritdoc />
    public T GetValidContent<T>(VersionId a_versionId) {
      var content = Get(a_versionId.Id).Item2;
      object read;
      // Content stored as text is read through the format registered for the type asked for.
      if (content is string && typeof(T) != typeof(string) && Impl.Config.VersionServerContentDeserialization.TryDeserialize(typeof(T), (string)content, a_versionId, out read)) {
        return (T)read;
      }
      return (T)content;
    }

    /// <inheritdoc />
    public T GetValidContent<T>(Guid a_versionId) {
      return GetValidContent<T>(new VersionId(a_versionId));
    }

    /// <inheritdoc />
    public string GetVersionFullPath(Guid a_versionId) {
      return Get(a_versionId).Item1.FullPath;
    }

    /// <inheritdoc />
    public IEnumerable<VersionInfo> GetVersions(Filter a_filter) {
      return m_versions.Values.Select(v => v.Item1).Where(a_filter.IsMatch).ToList();
    }

    private Tuple<VersionInfo, object> Get(Guid a_versionId) {
      Tuple<VersionInfo, object> version;
      if (!m_versions.TryGetValue(a_versionId, out version)) {
        throw new VersionNotExistsException(a_versionId);
      }
      return version;
    }
  }
}
