/*
 * Pairs one SdoAggregateDefinition with those aggregates of a layer whose File equals it.
 */
namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    using System.Collections.Generic;
    using Api.Aggregates;
    using PropertyChanged;

    public class ExecutionPlanStep
    {
        public SdoAggregateDefinition Sdo { get; set; }

        public IReadOnlyCollection<AggregateDescription> Aggregates { get; set; }
    }
}
