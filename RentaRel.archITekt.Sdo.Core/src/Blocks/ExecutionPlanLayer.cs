/*
 * One plan layer holding steps labelled parallel; All flattens their aggregates anew on each
 * enumeration and throws if ParallelSteps is null.
 */
namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    using System.Collections.Generic;
    using System.Linq;
    using Api.Aggregates;
    using PropertyChanged;

    public class ExecutionPlanLayer
    {
        public IReadOnlyCollection<ExecutionPlanStep> ParallelSteps { get; set; }

        public IEnumerable<AggregateDescription> All => this.ParallelSteps.SelectMany(i => i.Aggregates);
    }
}
