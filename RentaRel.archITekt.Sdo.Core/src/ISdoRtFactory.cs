/*
 * Runtime factory for one component type. It creates runners from a runner context, loads
 * aggregate data from a DTO with meta and load contexts, and reports its component type and
 * whether it handles multiple records.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoRtFactory
{
  ISdoRunner CreateRunner(SdoRunnerContext context);

  InfoData<IEnumerable<IAggregateData>> LoadValid(object dto, ISdoMetaContext meta, ILoadContext context);

  Type ComponentType { get; }

  bool HandlesMultiRecords { get; }
}
