/*
 * Builds runners for an aggregate from its global id, an execution host, input and output record
 * specs, and a processing context. It also loads aggregate data wrapped in InfoData.
 */
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Blocks;

public interface IRuntimeBuilder
{
  ISdoRunner CreateRunner(AggregateGlobalId id, ISdoExecutionHost host, RecordSpec inputRecord, RecordSpec outputRecord, ICurrentProcessingContext context);

  InfoData<IAggregateData> LoadValidOrNull(AggregateGlobalId id, ILoadContext context);
}
