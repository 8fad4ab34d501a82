/*
 * Complete resolver. It adds saving, chain analysis, aggregate descriptions, user name mapping,
 * similarity search and schema-aware table analysis on top of the runtime and stage-zero services.
 * ISdoRuntimeResolver already extends ISdoStageZeroResolver.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoResolver : ISdoRuntimeResolver, ISdoStageZeroResolver
{
  SdoSaver Saver { get; }

  AggregateChainAnalyzer ChainAnalyzer { get; }

  IAggregateDescriptionSource DescriptionSource { get; }

  IUserIdMapper UserMapping { get; }

  SimilarAggregatesFinder SimilaritiesFinder { get; }

  SchemaProvidingTableAnalyzer SchemaTableAnalysis { get; }
}
