using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  static class NodeAlgorithms
  {
    /// <summary>
    /// Puts each node one layer below its deepest already-placed parent, so no node shares a layer
    /// with anything it depends on.
    /// </summary>
    public static IEnumerable<NodeLayer<T>> GroupInLayers<T>(this IEnumerable<INode<T>> nodes)
    {
      var nodeToLayer = new Dictionary<INode<T>, int>();
      var layers      = new List<List<INode<T>>>();

      foreach (var node in nodes.TopologicalSort())
      {
        // Parents not yet seen are skipped. A node with none of its parents placed goes to layer
        // 0, because MaxOrNull gives null and null plus 1 stays null.
        var layer = (node.Parents.Where(i => nodeToLayer.ContainsKey(i)).Select(i => nodeToLayer[i]).MaxOrNull() + 1) ?? 0;

        nodeToLayer.Add(node, layer);

        // A layer can be at most one past the last layer that exists, since every parent was
        // already placed in an existing layer.
        if (layer > layers.Count)
        {
          throw new InvalidOperationException("Layer number exeeds stack size. There is a flaw in layer grouping logic.");
        }

        if (layer == layers.Count)
        {
          layers.Add(new List<INode<T>>());
        }

        layers[layer].Add(node);
      }

      return layers.Select(i => new NodeLayer<T>{Nodes = i});
    }
  }

  class NodeLayer<T>
  {
    public IReadOnlyCollection<INode<T>> Nodes { get; set; }
  }
}
