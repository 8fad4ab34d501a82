/*
 * Runs the aggregate list and adds a search for similar aggregates that can be cancelled.
 * FindSimilar starts RunFindSimilar, which runs the finder on a worker thread and passes each
 * result back through the list interaction to the matching row. AbortFinding cancels the running
 * search. FindSimilarToken is set while a search runs and serves as the busy flag; an abort or the
 * end of the run clears it. Dispose aborts any running search before the base cleanup.
 */
using System;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.AggregateList.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaceEditor
{
  public class DataSpaceContentModel : ListBasedModel<DataSpaceAggregateItem>
  {
    private readonly SimilarAggregatesFinder _finder;
    private readonly ISdoListInteraction<DataSpaceAggregateItem> _interaction;

    /// <summary>
    /// The interaction goes to the base class and is also kept here, so that search results can be
    /// dispatched through it.
    /// </summary>
    public DataSpaceContentModel(IAggregateDescriptionSource source, ISdoListInteraction<DataSpaceAggregateItem> interaction, SimilarAggregatesFinder finder) : base(source, interaction)
    {
      _finder = finder;
      _interaction = interaction;
      AbortFinding = new Command(() =>
      {
        FindSimilarToken?.Cancel();
        FindSimilarToken = null;
      });
      FindSimilar = new Command(RunFindSimilar);
    }

    private CancellationTokenSource _findSimilarToken;
    public CancellationTokenSource FindSimilarToken
    {
      get => _findSimilarToken;
      set
      {
        if(Equals(_findSimilarToken, value))
          return;
        _findSimilarToken = value;
        OnPropertyChanged(nameof(FindSimilarToken));
      }
    }

    public System.Windows.Input.ICommand FindSimilar { get; }

    public System.Windows.Input.ICommand AbortFinding { get; }

    /// <summary>
    /// Returns at once if a search is already running, so only one search runs at a time.
    /// </summary>
    private async void RunFindSimilar()
    {
      if(FindSimilarToken!=null)
        return;

      var token = new CancellationTokenSource();
      FindSimilarToken = token;

      // Captures the current rows, keyed by unique id, for result lookup; ToDictionary throws if
      // two rows share an id.
      var allItems = Items.ToDictionary(i => i.GetUniqueId(), i => i);

      // Clears old results so that rows show nothing until the new results arrive.
      foreach(var item in Items)
        item.SimilarAggregates = null;

      try
      {
        await System.Threading.Tasks.Task.Run(() =>
        {
          var result = _finder.Find(allItems.Values.Select(i => i.Aggregate).ToList(), token.Token);
          foreach(var item in result)
          {
            // Row updates are sent through the interaction rather than set directly on the worker
            // thread; each row's own aggregate is filtered out of its list.
            _interaction.Dispatch(() =>
            {
              allItems[item.AggregateId].SimilarAggregates = item.Items.Where(i => i.AggregateId != item.AggregateId).ToList();
            });
          }
        }, token.Token);
      }
      catch(OperationCanceledException)
      {
      }

      // When the run was not cancelled, rows with no result get an empty list, so null remains
      // only on rows of a cancelled run.
      if(!token.IsCancellationRequested)
      {
        foreach(var item in Items.Where(i => i.SimilarAggregates == null))
          item.SimilarAggregates = Array.Empty<AggregateSimilarityEntry>();
      }

      // Clears the token only if it still belongs to this run; after an abort, a newer search may
      // already own the field.
      if(FindSimilarToken == token)
        FindSimilarToken = null;
    }

    protected override DataSpaceAggregateItem AggregateToModel(AggregateDescription description)
    {
      return description.ToAggregateListItemModel<DataSpaceAggregateItem>();
    }

    public override void Dispose()
    {
      // Cancels any running search before the base model is disposed.
      AbortFinding.Execute(null);
      base.Dispose();
    }
  }
}
