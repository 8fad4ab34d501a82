/*
 * Graph helpers over INode. GroupInLayers places each node one level past its deepest
 * already-placed parent. MergeDependantNodes collapses same-named nodes into a new graph of
 * MergedNode copies and leaves the input nodes untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  static class NodeAlgorithms
  {
    public static IEnumerable<NodeLayer<T>> GroupInLayers<T>(this IEnumerable<INode<T>> nodes)
    {
      var nodeToLayer = new Dictionary<INode<T>, int>();
      var layers      = new List<List<INode<T>>>();

      foreach (var node in nodes.TopologicalSort())
      {
        // Parents not yet placed are skipped. With no placed parents MaxOrNull gives null, null +
        // 1 stays null, and the layer is 0. Parents in layers 0 and 2 give layer 3.
        var layer = (node.Parents.Where(i => nodeToLayer.ContainsKey(i)).Select(i => nodeToLayer[i]).MaxOrNull() + 1) ?? 0;

        nodeToLayer.Add(node, layer);

        // A placed parent at layer L means layers already holds L + 1 lists, so layer is at most
        // the count, and this guard holds that rule.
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

    /// <summary>
    /// Folds every node on the child side of a relation into the node on the parent side that
    /// has the same name (e.g. a data reference into the computation producing it), so the
    /// parent node takes over its links. Names without a parent-side node are left as they are.
    /// </summary>
    public static IEnumerable<INode<T>> MergeDependantNodes<T>(IEnumerable<INode<T>> nodes, Func<T, NodeRelationType> relationSelector, Func<T, string> nameSelector)
    {
      var all = nodes.ToList();
      var representative = new Dictionary<INode<T>, MergedNode<T>>();
      // Within a name group the first Parent-side node is the owner. The owner and every
      // Child-side node share one merged node, and any other node keeps a copy of its own.
      // Example: with A (Parent, x), B (Child, x) and C (Child, y), B folds into A's copy and C
      // gets its own copy C'.
      foreach (var group in all.GroupBy(i => nameSelector(i.Value)))
      {
        var owner = group.FirstOrDefault(i => relationSelector(i.Value) == NodeRelationType.Parent);
        if (owner == null)
        {
          foreach (var node in group)
            representative[node] = new MergedNode<T>(node.Value, node.Id);
          continue;
        }
        var merged = new MergedNode<T>(owner.Value, owner.Id);
        foreach (var node in group)
        {
          if (ReferenceEquals(node, owner) || relationSelector(node.Value) == NodeRelationType.Child)
            representative[node] = merged;
          else
            representative[node] = new MergedNode<T>(node.Value, node.Id);
        }
      }

      foreach (var node in all)
      {
        var from = representative[node];
        // Edges are rebuilt between representatives. Children outside the input set are dropped,
        // edges inside one merged node are skipped, and the Contains checks stop duplicate edges,
        // so an edge from C to B becomes C' to A's copy.
        foreach (var child in node.Children.Where(representative.ContainsKey))
        {
          var to = representative[child];
          if (ReferenceEquals(from, to)) continue;
          if (!from.ChildList.Contains(to)) from.ChildList.Add(to);
          if (!to.ParentList.Contains(from)) to.ParentList.Add(from);
        }
      }

      // Distinct uses reference identity, so a merged node appears once, at the position of its
      // first member.
      return all.Select(i => representative[i]).Distinct().Cast<INode<T>>().ToList();
    }

    /// <summary>
    /// A plain node whose lists are exposed through both INode views. The typed lists are filled
    /// only by MergeDependantNodes.
    /// </summary>
    private class MergedNode<T> : INode<T>
    {
      public MergedNode(T value, string id)
      {
        Value = value;
        Id = id;
      }

      public T Value { get; }
      public string Id { get; }
      public List<MergedNode<T>> ParentList { get; } = new List<MergedNode<T>>();
      public List<MergedNode<T>> ChildList { get; } = new List<MergedNode<T>>();

      IReadOnlyCollection<INode<T>> INode<T>.Parents => ParentList;
      IReadOnlyCollection<INode<T>> INode<T>.Children => ChildList;
      IReadOnlyCollection<INode> INode.Parents => ParentList;
      IReadOnlyCollection<INode> INode.Children => ChildList;
    }
  }

  class NodeLayer<T>
  {
    public IReadOnlyCollection<INode<T>> Nodes { get; set; }
  }
}
