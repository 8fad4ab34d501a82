// Stands in for the version server's check-out, creation, saving and undo of versions, with the events it raises
// around them, for the in-memory store. The user comes from the context manager given at construction.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RentaRel.VersionServer.Events;
using RentaRel.VersionServer.Integration;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.VersionServer {
  public partial class InMemoryVersionServer : IVersionServerEvents {
    private readonly IVersionServerContextManager m_context;
    private readonly ConcurrentDictionary<Guid, object> m_contentBeforeCheckOut = new ConcurrentDictionary<Guid, object>();

    public InMemoryVersionServer() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="InMemoryVersionServer"/> class whose changes are made by the
    /// user of <paramref name="a_context"/>.
    /// </summary>
    public InMemoryVersionServer(IVersionServerContextManager a_context) {
      m_context = a_context;
    }

    public event EventHandler<ContentSaveEventArgs> ContentSaved;
    public event EventHandler<VersionServerEventArgsCollection<VersionIdEventArgs>> VersionDeleting;
    public event EventHandler<VersionInfoEventArgs> VersionSaving;
    public event EventHandler<VersionInfoEventArgs> VersionSaved;
    public event EventHandler<VersionInfoEventArgs> VersionCreated;
    public event EventHandler<VersionServerEventArgsCollection<VersionIdEventArgs>> CheckOutUndoing;
    public event EventHandler<VersionServerEventArgsCollection<VersionIdEventArgs>> CheckOutUndone;

    private string User => m_context?.GetCurrent().User;

    public bool VersionExists(VersionId a_versionId) {
      return m_versions.ContainsKey(a_versionId.Id);
    }

    public VersionInfo GetVersion(VersionId a_versionId) {
      return Get(a_versionId.Id).Item1;
    }

    public VersionInfo GetVersion(VersionId a_versionId, LoadOptions a_options) {
      return GetVersion(a_versionId);
    }

    public IEnumerable<VersionInfo> GetVersions(Filter a_filter, LoadOptions a_options) {
      return GetVersions(a_filter);
    }

    public object GetValidContent(VersionId a_versionId) {
      return Get(a_versionId.Id).Item2;
    }

    public void Create(VersionInfo a_version, bool a_checkOut) {
      var version = new VersionInfo(a_version.Id, a_version.Type, a_version.Path, a_version.Name) {
        IsNew = true, CreatorId = User, ModifierId = User, ModificationDate = DateTime.Now,
        CreationDate = DateTime.Now, Description = a_version.Description, Catalog = a_version.Catalog
      };
      if (!m_versions.TryAdd(a_version.Id.Id, Tuple.Create(version, (object)string.Empty)))
        throw new InvalidOperationException("Version " + a_version.Id + " already exists.");
      if (a_checkOut)
        CheckOut(a_version.Id);
      VersionCreated?.Invoke(this, new VersionInfoEventArgs(version));
    }

    public void CheckOut(VersionId a_versionId) {
      var version = Get(a_versionId.Id);
      if (version.Item1.IsCheckedOut)
        throw new InvalidOperationException("Version " + version.Item1.FullPath + " is checked out by " + version.Item1.EditedHistory.UserId + ".");
      version.Item1.IsCheckedOut = true;
      version.Item1.EditedHistory = new VersionHistoryInfo { UserId = User, Date = DateTime.Now };
      m_contentBeforeCheckOut[a_versionId.Id] = version.Item2;
    }

    public void Save(VersionId a_versionId, string a_content, string a_comment, IDictionary<string, string> a_attributes, bool a_isValid) {
      var version = GetCheckedOutByUser(a_versionId);
      foreach (var attribute in a_attributes ?? new Dictionary<string, string>())
        version.Attributes[attribute.Key] = attribute.Value;
      version.IsValid = a_isValid;
      Touch(version);
      m_versions[a_versionId.Id] = Tuple.Create(version, (object)a_content);
      ContentSaved?.Invoke(this, new ContentSaveEventArgs(a_versionId, a_content));
    }

    public void Save(VersionInfo a_version) {
      var version = GetCheckedOutByUser(a_version.Id);
      VersionSaving?.Invoke(this, new VersionInfoEventArgs(a_version));
      version.Name = a_version.Name;
      version.Type = a_version.Type;
      version.Path = a_version.Path;
      Touch(version);
      VersionSaved?.Invoke(this, new VersionInfoEventArgs(version));
    }

    /// <summary>
    /// Gives up the check-out of a version: a new version is removed, another gets back its content from before
    /// the check-out.
    /// </summary>
    public void UndoCheckOut(VersionId a_versionId) {
      var version = GetCheckedOutByUser(a_versionId);
      var ids = new VersionServerEventArgsCollection<VersionIdEventArgs>(new[] { new VersionIdEventArgs(a_versionId) });
      CheckOutUndoing?.Invoke(this, ids);
      object content;
      m_contentBeforeCheckOut.TryRemove(a_versionId.Id, out content);
      Tuple<VersionInfo, object> removed;
      if (version.IsNew) {
        m_versions.TryRemove(a_versionId.Id, out removed);
      } else {
        version.IsCheckedOut = false;
        m_versions[a_versionId.Id] = Tuple.Create(version, content);
      }
      CheckOutUndone?.Invoke(this, ids);
    }

    private VersionInfo GetCheckedOutByUser(VersionId a_versionId) {
      var version = GetVersion(a_versionId);
      if (!version.IsCheckedOut || !string.Equals(version.EditedHistory.UserId, User, StringComparison.OrdinalIgnoreCase))
        throw new InvalidOperationException("Version " + version.FullPath + " is not checked out by " + User + ".");
      return version;
    }

    private void Touch(VersionInfo a_version) {
      a_version.ModifierId = User;
      a_version.ModificationDate = DateTime.Now;
    }
  }
}
