/*
 * Turns a decision-table form into canonical formula strings per aggregate and groups aggregates
 * whose formulas are close as strings. LoadCanonical analyses the table against the data space
 * named in the meta context and yields one canonical item per aggregate found. FindSimilar
 * flattens those items to one entry per formula, clusters the formula strings, and yields one
 * similarity group per cluster.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
  public class DecisionTableCanonicalComparer : TypedCanonicalComparer<TableFormData, DecisionTableAggregateCanonical>
  {
    private readonly TableAnalysis _analysis;
    private readonly SdoSpaceCatalog _sdoSpaces;
    /// <summary>
    /// Passed to StringClustering.FindSimilar as the distance limit for grouping formula strings.
    /// </summary>
    private const int MaxDistance = 10;

    public DecisionTableCanonicalComparer(TableAnalysis analysis, SdoSpaceCatalog sdoSpaces)
    {
      _analysis = analysis;
      _sdoSpaces = sdoSpaces;
    }

    protected override IEnumerable<DecisionTableAggregateCanonical> LoadCanonical(
      ISdoMetaContext meta,
      TableFormData dto,
      string fileName)
    {
      // Schema and expression provider come from the data space that the meta context names.
      IDataSpace dataSpace = _sdoSpaces.Get(meta.DataSpace);
      DataSpaceContext context = new DataSpaceContext
      {
        SchemaSpec = dataSpace.LoadSchema(),
        ExpressionProvider = dataSpace.ExpressionProvider
      };
      return _analysis.FindAggregates(dto.ToAnalysisContext(meta, fileName), context)
        .Aggregates.Select(i => new DecisionTableAggregateCanonical
        {
          AggregateId = new AggregateGlobalId(meta.DataSpace, AggregatePath.Combine(meta.OutputPath, i.Name)),
          CanonicalForms = i.AnalyzedFormulas.Select(j => j.CanonicalForm).ToList()
        });
    }

    protected override IEnumerable<AggregateSimilarityGroup> FindSimilar(
      IEnumerable<DecisionTableAggregateCanonical> items,
      CancellationToken cancellationToken)
    {
      // An aggregate with three formulas contributes three entries, each keeping a reference back
      // to its aggregate.
      var aggregatesToFlatten = items
        .SelectMany(item
          => item.CanonicalForms.Select(formula
            => new { Aggregate = item, Formula = formula }))
        .ToList();

      foreach (var groupElement in StringClustering.FindSimilar(
        aggregatesToFlatten,
        i => i.Formula,
        MaxDistance,
        cancellationToken))
      {
        // Stops yielding groups once cancelled, even if the clustering produced more.
        if (cancellationToken.IsCancellationRequested)
          break;

        // An aggregate matched through several formulas appears once; DistinctBy keeps its first
        // match, so its level comes from that entry's distance, where zero means Same.
        IReadOnlyCollection<AggregateSimilarityEntry> similarityEntries = groupElement.Similar
          .DistinctBy(i => i.Data.Aggregate.AggregateId)
          .Select(i => new AggregateSimilarityEntry
          {
            AggregateId = i.Data.Aggregate.AggregateId,
            Similarity = i.Distance == 0
              ? SimilarityLevel.Same
              : SimilarityLevel.Similar
          })
          .ToList();

        yield return new AggregateSimilarityGroup
        {
          Items = similarityEntries,
          AggregateId = groupElement.Item.Aggregate.AggregateId
        };
      }
    }
  }
}
