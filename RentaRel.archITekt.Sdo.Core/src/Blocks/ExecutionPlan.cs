/*
 * Holds the ordered layers of an execution plan and a lazily built flat list of every aggregate in
 * them.
 */
namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Api.Aggregates;

    public class ExecutionPlan
    {
        private readonly Lazy<IReadOnlyCollection<AggregateDescription>> _all;

        public bool Empty => this.Layers.Count == 0;

        public IReadOnlyList<ExecutionPlanLayer> Layers { get; }

        public IReadOnlyCollection<AggregateDescription> All => this._all.Value;

        public ExecutionPlan(IEnumerable<ExecutionPlanLayer> layers)
        {
            this.Layers = layers.ToList();
            // The flat list is built on the first read of All and then kept. Steps assigned to a
            // layer after that read are not reflected in it.
            this._all = new Lazy<IReadOnlyCollection<AggregateDescription>>(() => this.Layers.SelectMany(i => i.All).ToList());
        }
    }
}
