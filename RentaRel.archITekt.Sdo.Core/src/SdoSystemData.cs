/*
 * Carries the results of SdoSystem.Create: the fully populated resolver, the materializer, the
 * runtime builder, the description sources and the model types. PhysicalAggregates holds the
 * file-based descriptions only, while AllAggregates adds the group libraries.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Blocks;

namespace RentaRel.archITekt.Sdo.Core;

public class SdoSystemData
{
    public ISdoResolver Resolver { get; internal set; }
    public ModelMaterializer Materializer { get; internal set; }
    public SdoRuntimeBuilder RuntimeBuilder { get; internal set; }

    public IAggregateDescriptionSource PhysicalAggregates { get; internal set; }
    public IAggregateDescriptionSource AllAggregates { get; internal set; }

    public IReadOnlyCollection<Type> ModelTypes { get; set; }
}
