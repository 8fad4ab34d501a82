/*
 * Graph helpers over INode: merging dependant nodes, with computations as parents and everything
 * else as children keyed by name, and splitting a node set into disconnected groups by following
 * both child and parent links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public static class SdoNodeExtensions
  {
    public static IEnumerable<INode<SdoNode>> MergeDependantNodes(this IEnumerable<INode<SdoNode>> nodes)
    {
      return NodeAlgorithms.MergeDependantNodes(nodes, i => NodeTypeToRelation(i.NodeType), i => i.Name);
    }

    private static NodeRelationType NodeTypeToRelation(SdoNodeType node)
    {
      return node == SdoNodeType.Computation ? NodeRelationType.Parent : NodeRelationType.Child;
    }

    public static IEnumerable<IReadOnlyCollection<INode<T>>> FindDisconnectedNodes<T>(this IEnumerable<INode<T>> nodes)
    {
      // ToDictionary throws if two nodes share an Id.
      var lookup = nodes.ToDictionary(i => i.Id);

      // Edges come from both directions, each as a pair of this node's id and the neighbour's id.
      // Each returned group is mapped back from ids to the node objects.
      return
        GraphAnalysis.DisconnectedNodes(lookup.Keys, lookup.Values.SelectMany(i => i.DirectChildrenConnections().Concat(i.DirectParentConnections())))
          .Select(i => i.Select(j => lookup[j]).ToList());
    }

    public static IEnumerable<Tuple<string, string>> DirectChildrenConnections<T>(this INode<T> node)
    {
      var id = node.Id;
      return node.Children.Select(i => Tuple.Create(id, i.Id));
    }

    public static IEnumerable<Tuple<string, string>> DirectParentConnections<T>(this INode<T> node)
    {
      var id = node.Id;
      // The node's own id comes first here too, so the pair order does not encode direction.
      return node.Parents.Select(i => Tuple.Create( id,i.Id));
    }


  }
}
