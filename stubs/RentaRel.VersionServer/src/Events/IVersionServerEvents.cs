// Stands in for RentaRel.VersionServer.Events: the events the version server raises around changes of versions,
// and their arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.VersionServer.Events {
  /// <summary>
  /// The changes of versions, announced to the program's listeners.
  /// </summary>
  public interface IVersionServerEvents {
    event EventHandler<ContentSaveEventArgs> ContentSaved;
    event EventHandler<VersionServerEventArgsCollection<VersionIdEventArgs>> VersionDeleting;
    event EventHandler<VersionInfoEventArgs> VersionSaving;
    event EventHandler<VersionInfoEventArgs> VersionSaved;
    event EventHandler<VersionInfoEventArgs> VersionCreated;
    event EventHandler<VersionServerEventArgsCollection<VersionIdEventArgs>> CheckOutUndoing;
    event EventHandler<VersionServerEventArgsCollection<VersionIdEventArgs>> CheckOutUndone;
  }

  public class VersionIdEventArgs : EventArgs {
    public VersionIdEventArgs(VersionId a_versionId) {
      VersionId = a_versionId;
    }

    public VersionId VersionId { get; }
  }

  public class VersionInfoEventArgs : EventArgs {
    public VersionInfoEventArgs(VersionInfo a_versionInfo) {
      VersionInfo = a_versionInfo;
    }

    public VersionInfo VersionInfo { get; }
  }

  public class ContentSaveEventArgs : EventArgs {
    public ContentSaveEventArgs(VersionId a_versionId, object a_content) {
      VersionId = a_versionId;
      Content = a_content;
    }

    public VersionId VersionId { get; }

    public object Content { get; }
  }

  /// <summary>
  /// The arguments of one event raised for several versions at once.
  /// </summary>
  public class VersionServerEventArgsCollection<T> : EventArgs, IEnumerable<T> {
    private readonly IReadOnlyList<T> m_items;

    public VersionServerEventArgsCollection(IEnumerable<T> a_items) {
      m_items = a_items.ToList();
    }

    public IEnumerator<T> GetEnumerator() {
      return m_items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
  }
}
