/*
 * Orders requested aggregates into calculation layers. AnalyzeChain turns them into nodes, takes
 * the dependency map's local map for those nodes, merges dependent nodes and keeps only the nodes
 * of requested aggregates. A cycle yields only a message. Otherwise the nodes are layered, each
 * aggregate is kept in one layer, and the layers, the outside inputs and any extra aggregates form
 * the description.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
    public class AggregateChainAnalyzer
    {
        private readonly DependencyMap<SdoNode, SdoNodeDescription> _map;
        public AggregateChainAnalyzer(DependencyMap<SdoNode, SdoNodeDescription> map)
        {
            _map = map;
        }

        public InfoData<AggregateChainDescription> AnalyzeChain(IEnumerable<AggregateDescription> description)
        {

            var outputItems = description.ToHashSet();
            // From here on, requested aggregates are matched by FullPath, so two descriptions with
            // the same path count as one output.
            var outputLookup = outputItems.Select(i => i.FullPath).ToHashSet();



            var outputNodes = outputItems.Select(i => i.NodeDescriptionFromAggregate()).ToList();

            var nodeMap = _map.LocalMap(outputNodes).ToList();

            var mergedNodes = nodeMap.MergeDependantNodes().ToList();

            // Merged nodes of other aggregates are not layered; they are reported as
            // AdditionalDependencies instead.
            var newItems = mergedNodes.Where(i => i.Value.Aggregate != null && outputLookup.Contains(i.Value.Aggregate.FullPath)).ToList();


            var cycledNodes = newItems.FindCycledNodes().ToList();

            // A cycle gives no order to build layers from, so only the cyclic-dependency message
            // is returned.
            if (cycledNodes.Any())
                return InfoData.FromValue<AggregateChainDescription>(Lang.ChainAnalysisCyclicDependency);

            var reversedLayers = NormalizeLayers(newItems.GroupInLayers());

            // Input names the parents of chain nodes that have no aggregate or lie outside the
            // requested aggregates.
            var result = new AggregateChainDescription
            {
                AdditionalDependencies = mergedNodes.Select(i => i.Value.Aggregate)
                    .Where(i => i != null && !outputLookup.Contains(i.FullPath)).MarkNotNull().Distinct().ToList(),
                Input = newItems.SelectMany(i => i.Parents).Where(i => i.Value.Aggregate == null || !outputLookup.Contains(i.Value.Aggregate.FullPath)).Select(i => i.Value.Name).ToList(),
                Output = outputLookup.ToList(),
                ChainLayer = reversedLayers.Select(i =>
                    new ChainLayer
                    {
                        Items = i.Nodes.Select(j => j.Value.Aggregate).MarkNotNull().Where(j => j != null).Distinct().ToList()
                    }).ToList()
            };


            return InfoData.FromValue(result);
        }

        /// <summary>
        /// Keeps each aggregate's nodes only in the lowest layer index that holds any of them,
        /// keeps nodes without an aggregate in every layer, and drops layers left empty. Example:
        /// aggregate A with nodes in layers 0 and 2 stays in layer 0, and layer 2 is removed if
        /// nothing else was in it.
        /// </summary>
        private static IEnumerable<NodeLayer<SdoNode>> NormalizeLayers(IEnumerable<NodeLayer<SdoNode>> layers)
        {
            var reversedLayers = layers.ToList();

            var layerNumbers = reversedLayers.SelectMany((layer, index) => layer.Nodes.Where(i => i.Value.Aggregate != null).Select(i => new { Aggregate = i.Value.Aggregate, index })).GroupBy(i => i.Aggregate)
                .ToDictionary(i => i.Key, i => i.Min(j => j.index));

            return reversedLayers.Select((layer, index) =>
                new NodeLayer<SdoNode> { Nodes = layer.Nodes.Where(node => node.Value.Aggregate == null || layerNumbers[node.Value.Aggregate] == index).ToList() })
             .Where(i => i.Nodes.Count > 0);
        }
    }
}
