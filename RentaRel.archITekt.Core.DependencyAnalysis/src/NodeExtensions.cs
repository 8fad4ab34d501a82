using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Core.DependencyAnalysis {
  /// <summary>
  /// Graph algorithms over dependency nodes. Each works on the given set of nodes only: links to
  /// nodes outside the set are not followed.
  /// </summary>
  public static class NodeExtensions {
    /// <summary>
    /// The nodes that lie on a cycle (a strongly connected part of two or more nodes, or a node
    /// linked to itself), in the order given.
    /// </summary>
    public static IEnumerable<INode<T>> FindCycledNodes<T>(this IEnumerable<INode<T>> a_nodes) {
      var nodes = a_nodes.ToList();
      var set = new HashSet<INode<T>>(nodes);
      var index = new Dictionary<INode<T>, int>();
      var low = new Dictionary<INode<T>, int>();
      var stack = new Stack<INode<T>>();
      var onStack = new HashSet<INode<T>>();
      var cycled = new HashSet<INode<T>>();
      var counter = 0;

      void Visit(INode<T> a_node) {
        index[a_node] = counter;
        low[a_node] = counter;
        counter++;
        stack.Push(a_node);
        onStack.Add(a_node);
        foreach (var child in a_node.Children.Where(set.Contains)) {
          if (!index.ContainsKey(child)) {
            Visit(child);
            low[a_node] = Math.Min(low[a_node], low[child]);
          } else if (onStack.Contains(child)) {
            low[a_node] = Math.Min(low[a_node], index[child]);
          }
        }
        if (low[a_node] != index[a_node]) {
          return;
        }
        var part = new List<INode<T>>();
        INode<T> member;
        do {
          member = stack.Pop();
          onStack.Remove(member);
          part.Add(member);
        } while (!ReferenceEquals(member, a_node));
        if (part.Count > 1 || a_node.Children.Contains(a_node)) {
          cycled.UnionWith(part);
        }
      }

      foreach (var node in nodes) {
        if (!index.ContainsKey(node)) {
          Visit(node);
        }
      }
      return nodes.Where(cycled.Contains).ToList();
    }

    /// <summary>
    /// Orders the nodes so that every node comes after its parents; throws on a cycle.
    /// </summary>
    public static IEnumerable<INode<T>> TopologicalSort<T>(this IEnumerable<INode<T>> a_nodes) {
      var nodes = a_nodes.ToList();
      var set = new HashSet<INode<T>>(nodes);
      var pending = nodes.ToDictionary(i => i, i => i.Parents.Count(set.Contains));
      var ready = new Queue<INode<T>>(nodes.Where(i => pending[i] == 0));
      var result = new List<INode<T>>();
      while (ready.Count > 0) {
        var node = ready.Dequeue();
        result.Add(node);
        foreach (var child in node.Children.Where(set.Contains)) {
          pending[child]--;
          if (pending[child] == 0) {
            ready.Enqueue(child);
          }
        }
      }
      if (result.Count != nodes.Count) {
        throw new InvalidOperationException("The graph has a cycle and cannot be sorted.");
      }
      return result;
    }
  }
}
