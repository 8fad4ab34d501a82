/*
 * Holds the result of AggregateChainAnalyzer: the requested aggregates in layers, the outside node
 * names they need, the requested full paths and any other aggregates found. Its setters are
 * internal, so only this assembly fills it.
 */
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
    public class AggregateChainDescription
    {
        public IReadOnlyList<ChainLayer> ChainLayer { get;  internal set; }
        public IReadOnlyCollection<string> Input { get; internal set; }
        public IReadOnlyCollection<string> Output { get; internal set; }
        public IReadOnlyCollection<AggregateDescription> AdditionalDependencies { get; internal set; }
    }

    public class ChainLayer
    {
        public IReadOnlyList<AggregateDescription> Items { get; internal set; }
    }
}
