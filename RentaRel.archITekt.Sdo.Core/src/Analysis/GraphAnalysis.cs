/*
 * Graph helpers over string nodes and directed pairs. DisconnectedNodes splits the nodes into
 * groups by following pairs from first to second item, and Sort orders the nodes topologically
 * with QuikGraph, dropping pairs whose ends are not both given nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuikGraph;
using QuikGraph.Algorithms;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public static class GraphAnalysis
  {
    public static IEnumerable<IReadOnlyList<string>>
      DisconnectedNodes(IEnumerable<string> nodes, IEnumerable<Tuple<string, string>> connections)
    {
      var lookup = nodes.ToHashSet();
      var allConnections = connections.GroupBy(i => i.Item1, i => i.Item2)
        .ToDictionary(i => i.Key, i => i.ToHashSet());
      // Each pass takes an arbitrary remaining node and yields the nodes reachable from it that
      // were not yielded yet. Reachability is directed: for nodes A and B with the pair (B, A),
      // starting at A yields [A] then [B], while starting at B yields [B, A].
      while (lookup.Count > 0)
      {
        var root = lookup.First();
        var groupNodes = new HashSet<string>();
      
        ExpandConnectedGroup(root, allConnections, groupNodes);
        var result = groupNodes.Where(i => lookup.Contains(i)).ToList();
        foreach (var node in result)
        {
          lookup.Remove(node);
        }
        yield return result;
      }
    }

    private static void ExpandConnectedGroup(string node, IDictionary<string, HashSet<string>> allConnections, ICollection<string> result)
    {
      // Visited nodes end the recursion, which keeps cycles finite; the depth grows with the
      // length of a chain.
      if (result.Contains(node))
        return;
      
      result.Add(node);
      var connection = allConnections.GetIfPresent(node);
      foreach (var source in connection ?? Enumerable.Empty<string>())
      {
        ExpandConnectedGroup(source, allConnections, result);
      }
    }

    public static IEnumerable<string> Sort(IEnumerable<string> nodes, IEnumerable<Tuple<string, string>> connections)
    {
      var graph = new AdjacencyGraph<string, Edge<string>>();
      graph.AddVertexRange(nodes);
      graph.AddConnectionRange(connections);
      return graph.TopologicalSort();
    }

    private static void AddConnectionRange(this AdjacencyGraph<string, Edge<string>> graph, IEnumerable<Tuple<string, string>> connections)
    {
      graph.AddEdgeRange(
        connections.Where(i => graph.ContainsVertex(i.Item1) && graph.ContainsVertex(i.Item2))
          .Select(i => new Edge<string>(i.Item1, i.Item2))
        );
    }
    
    
  }
}
