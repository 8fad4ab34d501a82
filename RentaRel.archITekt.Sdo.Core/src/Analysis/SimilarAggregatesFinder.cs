/*
 * Finds groups of similar aggregates. Each distinct storage's transformation is loaded once, and
 * the loaded transformations are grouped by the runtime type of their value. Each group goes to
 * the comparer registered for that type, which loads canonical forms and compares them. Only
 * canonical entries whose aggregate id is among the requested aggregates take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class SimilarAggregatesFinder
  {
    private readonly ITransformationLoader _loader;
    private readonly IReadOnlyDictionary<Type, ISdoCanonicalComparer> _comparers;

    public SimilarAggregatesFinder(ITransformationLoader loader, IEnumerable<ISdoCanonicalComparer> comparers)
    {
      _loader = loader;

      // ToDictionary throws if two comparers report the same ComponentType.
      _comparers = comparers.ToDictionary(i => i.ComponentType);
    }

    public IEnumerable<AggregateSimilarityGroup> Find(IReadOnlyCollection<AggregateDescription> aggregates, CancellationToken cancellationToken)
    {

      var toCheck = aggregates.Select(i => i.GlobalUniqueId).ToHashSet();
      
      // The first file name per storage id is kept, and loading stops once cancellation is
      // requested. Failed loads are dropped, and ToList forces all loading to happen here.
      var transformations = aggregates
        .Select(i => new { i.StorageId, i.FileName})
        .DistinctBy(i => i.StorageId)
        .TakeWhile(i => !cancellationToken.IsCancellationRequested)
        .Select(i => Tuple.Create(i.FileName, _loader.LoadOrNull(i.StorageId)))
        .Where(i => i.Item2 != null)
        .GroupBy(i => i.Item2.Value.GetType())
        .ToList();

      // A cancellation during loading yields no groups rather than groups built from a partial
      // load.
      if (cancellationToken.IsCancellationRequested)
        return Enumerable.Empty<AggregateSimilarityGroup>();

      // Lazy, so comparisons run only when the caller enumerates, and they stop at cancellation.
      return transformations.SelectMany(item => FindSimilar(item, toCheck, cancellationToken)).TakeWhile(item => !cancellationToken.IsCancellationRequested);
    }

    private IEnumerable<AggregateSimilarityGroup> FindSimilar(IGrouping<Type, Tuple<string, RuntimeTransformationDescription>> dto, ICollection<AggregateGlobalId> toCheck, CancellationToken cancellationToken)
    {
      // Transformation types without a registered comparer are skipped silently.
      var comparer = _comparers.GetIfPresent(dto.Key);
      if (comparer == null)
        return Enumerable.Empty<AggregateSimilarityGroup>();

      var groups = dto
        .SelectMany(i => comparer.LoadCanonical(i.Item2.Meta, i.Item2.Value, i.Item1))
        .Where(i => toCheck.Contains(i.AggregateId))
        .ToList();

      return comparer.FindSimilar(groups, cancellationToken);
    }
  }
}
