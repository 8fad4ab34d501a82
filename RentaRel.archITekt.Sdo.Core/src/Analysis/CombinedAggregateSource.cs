/*
 * Merges several aggregate description sources into one, either plain or file-based. The factory
 * methods return a lone source unchanged and otherwise wrap the array. The wrapper re-raises each
 * child event with itself as sender and answers reads by asking the children in array order. It
 * counts the asynchronous children that have not yet reported ready, so actions registered through
 * RegisterOnReady run once all of them have. Dispose detaches the wrapper from its children and
 * empties its lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;


namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public static class CombinedAggregateSource
  {
    public static IFileBasedAggregateDescriptionSource CombineFileBased(params IFileBasedAggregateDescriptionSource[] sources)
    {
      if (sources == null)
        throw new ArgumentNullException(nameof(sources));

      // An empty array is wrapped rather than rejected; the wrapper then has no asynchronous
      // children, is ready at once, and every read yields nothing.
      return sources.Length == 1 ? sources[0] : new FileBasedSource(sources);
    }

    public static IAggregateDescriptionSource Combine(params IAggregateDescriptionSource[] sources)
    {
      if (sources == null)
        throw new ArgumentNullException(nameof(sources));

      // A single source is returned as is, so the result implements IAsyncSource only if that
      // source does.
      return sources.Length == 1 ? sources[0] : new Source(sources);
    }


    private class Source : IAggregateDescriptionSource, IAsyncSource
    {
      /// <summary>
      /// Asynchronous children still to report ready; lowered with Interlocked in their ready
      /// callbacks.
      /// </summary>
      private int _counter;
      private readonly List<IAggregateDescriptionSource> _sources;
      private readonly CallWhenReadyHandler _whenReady = new CallWhenReadyHandler();

      
      public Source(params IAggregateDescriptionSource[] sources)
      {
        _sources = sources.ToList();
        var asyncCount = _sources.OfType<IAsyncSource>().Count();
        _counter = asyncCount;
        foreach (var source in _sources)
        {
          source.AggregateChanged += OnAggregateChanged;
          source.AggregateRemoved += OnAggregateRemoved;

          if (source is IAsyncSource async)
          {
            // The count was raised for all asynchronous sources before any callback can lower it to
            // zero, so readiness cannot be signalled while sources are still being registered.
            async.RegisterOnReady(() =>
            {
              // With two asynchronous children the counter starts at 2; the first callback leaves
              // 1, and the second leaves 0, which alone triggers SetAsReady.
              var c = Interlocked.Decrement(ref _counter);
              if (c == 0)
              {
                _whenReady.SetAsReady();
              }
            });
          }
        }

        // Without asynchronous children no callback will arrive, so readiness is signalled here.
        if (asyncCount == 0)
        {
          _whenReady.SetAsReady();
        }
      }

      public void StartProcessing()
      {
        foreach (var async in _sources.OfType<IAsyncSource>())
        {
          async.StartProcessing();
        }
      }

      public void RegisterOnReady(Action action)
      {
        _whenReady.Register(action);
      }

      private void OnAggregateRemoved(object sender, Api.EventArgs<AggregateDescription> e)
      =>AggregateRemoved?.Invoke(this, e);
      
      private void OnAggregateChanged(object sender, Api.EventArgs<AggregateDescription> e)
        =>AggregateChanged?.Invoke(this, e);

      public event EventHandler<Api.EventArgs<AggregateDescription>>? AggregateChanged;
      public event EventHandler<Api.EventArgs<AggregateDescription>>? AggregateRemoved;

      /// <summary>
      /// Children are awaited one after another, so results keep list order and an exception from
      /// one skips the rest.
      /// </summary>
      public async Task<IEnumerable<AggregateDescription>> ReadAllAsync()
      {
        var result = new List<AggregateDescription>();
        foreach (var source in _sources)
        {
          result.AddRange(await source.ReadAllAsync());
        }

        return result;
      }

      public IEnumerable<AggregateDescription> ReadAll()
      {
        // Deferred: each enumeration queries every child anew, and after Dispose nothing comes
        // back.
        return _sources.SelectMany(i => i.ReadAll());
      }


      public AggregateDescription? ReadOrNull(AggregateGlobalId id)
      {
        // Querying stops at the first non-null answer, so for an id known to two children the
        // earlier one wins.
        return _sources.Select(i => i.ReadOrNull(id)).FirstOrDefault(i => i != null);
      }

      public virtual void Dispose()
      {
        foreach (var source in _sources)
        {
          source.AggregateChanged -= OnAggregateChanged;
          source.AggregateRemoved -= OnAggregateRemoved;
        }
        _sources.Clear();
      }
    }

    /// <summary>
    /// Holds the same children twice, as plain sources in the base for aggregate events and here
    /// for file events.
    /// </summary>
    private class FileBasedSource : Source, IFileBasedAggregateDescriptionSource
    {
      private readonly List<IFileBasedAggregateDescriptionSource> _fileSources;
      
      public FileBasedSource(params IFileBasedAggregateDescriptionSource[] sources) : base(sources.Cast<IAggregateDescriptionSource>().ToArray())
      {
        _fileSources = sources.ToList();
        foreach (var source in _fileSources)
        {
          source.FileChanged += OnFileChanged;
          source.FileRemoved += OnFileRemoved;
        }
      }

      private void OnFileRemoved(object sender, Api.EventArgs<SdoAggregateDefinition> e)
        =>FileRemoved?.Invoke(this, e);

      private void OnFileChanged(object sender, Api.EventArgs<SdoAggregateDefinition> e)
        => FileChanged?.Invoke(this, e);


      public event EventHandler<Api.EventArgs<SdoAggregateDefinition>>? FileChanged;
      public event EventHandler<Api.EventArgs<SdoAggregateDefinition>>? FileRemoved;

      /// <summary>
      /// File handlers are detached before the base detaches aggregate handlers and clears its
      /// list.
      /// </summary>
      public override void Dispose()
      {
        foreach (var source in _fileSources)
        {
          source.FileChanged -= OnFileChanged;
          source.FileRemoved -= OnFileRemoved;
        }
        _fileSources.Clear();
        base.Dispose();
      }
      
    }
  }
}
