using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// A catalogue of aggregate descriptions that tells when they change.
  /// </summary>
  public interface IAggregateDescriptionSource : IDisposable {
    /// <summary>
    /// Raised when an aggregate is added or changed.
    /// </summary>
    event EventHandler<EventArgs<AggregateDescription>> AggregateChanged;

    /// <summary>
    /// Raised when an aggregate is removed.
    /// </summary>
    event EventHandler<EventArgs<AggregateDescription>> AggregateRemoved;

    /// <summary>
    /// Reads every aggregate once the catalogue is loaded.
    /// </summary>
    Task<IEnumerable<AggregateDescription>> ReadAllAsync();

    /// <summary>
    /// Reads every aggregate known now.
    /// </summary>
    IEnumerable<AggregateDescription> ReadAll();

    /// <summary>
    /// Reads one aggregate; null when it is unknown.
    /// </summary>
    AggregateDescription ReadOrNull(AggregateGlobalId a_id);
  }

  /// <summary>
  /// A catalogue whose aggregates come from files, loaded in the background once started; it also
  /// tells when a whole file changes.
  /// </summary>
  public interface IFileBasedAggregateDescriptionSource : IAggregateDescriptionSource, IAsyncSource {
    /// <summary>
    /// Raised when a definition file is added or changed.
    /// </summary>
    event EventHandler<EventArgs<SdoAggregateDefinition>> FileChanged;

    /// <summary>
    /// Raised when a definition file is removed.
    /// </summary>
    event EventHandler<EventArgs<SdoAggregateDefinition>> FileRemoved;
  }

  /// <summary>
  /// A source that loads in the background once started.
  /// </summary>
  public interface IAsyncSource {
    /// <summary>
    /// Starts loading.
    /// </summary>
    void StartProcessing();

    /// <summary>
    /// Runs <paramref name="a_action"/> once loading is done.
    /// </summary>
    void RegisterOnReady(Action a_action);
  }

  /// <summary>
  /// Reading helpers for aggregate sources.
  /// </summary>
  public static class AggregateDescriptionSourceExtensions {
    /// <summary>
    /// Reads one aggregate; throws when it is unknown.
    /// </summary>
    public static AggregateDescription Read(this IAggregateDescriptionSource a_source, AggregateGlobalId a_id) {
      return a_source.ReadOrNull(a_id) ?? throw new KeyNotFoundException("Aggregate " + a_id + " was not found.");
    }
  }
}
